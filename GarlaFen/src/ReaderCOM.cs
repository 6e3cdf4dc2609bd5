/*
 * Serial reader for ports whose device path segment starts with "Ser", "Pro" or "OXMF".
 * AvailableConnections gathers these names from the registry through GetAllPortList. The
 * constructor sets up the port with ISO-8859-1 text at the given baud.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Win32;

namespace GarlaFen
{
   /// <summary>
   /// This class provides the special soft for the com port with the WRS.
   /// </summary>
   public class ReaderCom : ReaderSerial
   {
      #region Methods

      /// <summary>
      /// This method is for get all valid ports
      /// </summary>
      public static IList<string> AvailableConnections()
      {
         // Starts null and is filled only after the registry scan returns, so the method always
         // returns a collection, possibly empty.
         Collection<string> portNames = null;
         List<string> portList = new List<string>();

         string[] magicBuiltins = { "Ser", "Pro", "OXMF" };
         GetAllPortList( portList, magicBuiltins );

         int loopCount = portList.Count;
         int handlerLoop = 0;

         portNames = new Collection<string>();

         // Get all ports
         while( loopCount > 0 )
         {
            // Keeps the order GetAllPortList produced, which is a string sort, so COM10 comes
            // before COM3.
            string cPort = portList[handlerLoop++];

            portNames.Add( cPort );
            loopCount -= 1;
         }

         return portNames;
      }

      #endregion Methods


      /// <summary>
      /// Construct Port with settings
      /// </summary>
      /// <param name="portName">Name of the serial port</param>
      /// <param name="baud">Baud rate to be used with the port</param>
      public ReaderCom( string portName, int baud ) : base( portName, baud, "ISO-8859-1" )
      {
      }
   }
}
