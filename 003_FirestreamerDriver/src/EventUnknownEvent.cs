/*
 * Exposes the raw payload of a device event reported at Warning severity: a fixed block of bytes
 * plus lists of Unicode and ANSI strings, each held as a read-only collection.
 */
using System;
using System.Collections.ObjectModel;

namespace Firestreamer.Driver
{
   //
   // Not yet recognized by this host application version.
   //
   [DeviceEvent( Severity = DeviceEventSeverity.Warning )]
   public partial class EventUnknownEvent : DeviceEvent
   {
      /// <summary>
      /// Internal so other code in the assembly can fill them; the public getters hand back these
      /// same references with no copy or null check.
      /// </summary>
      internal ReadOnlyCollection<Byte> m_FixedBlock;
      internal ReadOnlyCollection<String> m_UnicodeStrings;
      internal ReadOnlyCollection<String> m_AnsiStrings;

      public ReadOnlyCollection<Byte> FixedDataBlock
      {
         get
         {
            return m_FixedBlock;
         }
      }


      public System.Collections.ObjectModel.ReadOnlyCollection<String> UnicodeStrings
      {
         get
         {
            return m_UnicodeStrings;
         }
      }


      public System.Collections.ObjectModel.ReadOnlyCollection<String> AnsiStrings
      {
         get
         {
            return m_AnsiStrings;
         }
      }

   }  // public class EventUnknownEvent : DeviceEvent

}  // namespace Firestreamer.Driver
