/*
 * Serial reader on a Bluetooth virtual port. It lists only ports whose device path segment starts
 * with "Bth" and opens them with ISO-8859-1 text at 9600 baud unless another rate is given.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using InTheHand.Net.Sockets;

namespace GarlaFen
{
   public class ReaderBluetooth : ReaderSerial
   {
      /// <summary>
      /// Copies GetAllPortList's sorted names into a new collection. The list is empty when no port
      /// matches or the registry cannot be read.
      /// </summary>
      public static IList<string> AvailableConnections()
      {
         Collection<string> portNames = new Collection<string>();

         List<string> portList = new List<string>();
         string[] magicBuiltins = { "Bth" };
         GetAllPortList( portList, magicBuiltins );

         int loopCount = portList.Count;
         int handlerLoop = 0;

         while( loopCount > 0 )
         {
            string cPort = portList[handlerLoop];
            portNames.Add( cPort );

            handlerLoop += 1;
            loopCount -= 1;
         }

         return portNames;
      }

      public ReaderBluetooth( string portName ) : this( portName, 9600 )
      {
      }

      public ReaderBluetooth( string portName, int baud ) : base( portName, baud, "ISO-8859-1" )
      {
      }

   }
}
