/*
 * Serial reader for every registry-listed port left over after the Bluetooth, "Ser" and "Pro"
 * devices are excluded. Ports starting with "OXMF" are not in that exclusion, so they can appear
 * both here and in ReaderCom's list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Win32;


namespace GarlaFen
{
   /// <summary>
   /// This class provides the special soft for the com port with the PRR.
   /// </summary>
   public class ReaderOthers : ReaderSerial
   {
      #region Methods

      /// <summary>
      /// Used to grab all the other available connections and present the list back to the calling function
      /// </summary>
      public static IList<string> AvailableConnections()
      {
         Collection<string> portNames = null;
         List<string> portList = new List<string>();

         // Passing no prefix list makes GetAllPortList apply its built-in exclusion of names
         // starting with Bth, Ser and Pro.
         GetAllPortList( portList );

         int loopCount = portList.Count;
         int handlerLoop = 0;

         portNames = new Collection<string>();

         // Get all ports
         while( loopCount > 0 )
         {
            // Copies each name in turn, keeping the sorted order from the scan.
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
      public ReaderOthers( string portName, int baud ) : base( portName, baud, "ISO-8859-1" )
      {
      }

   }
}
