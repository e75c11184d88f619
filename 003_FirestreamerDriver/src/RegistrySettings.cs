/*
 * Creates one registry key under HKEY_CURRENT_USER and two string values inside it in the static
 * constructor, then hands them out through read-only static properties, so every caller shares the
 * same three objects.
 */
using System;
using System.Security.Cryptography;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using CalnoVan;


namespace Firestreamer.Driver
{
   public abstract class RegistrySettings
   {
      private static NRegistryKey _CurrentUserSettingsKey = null;
      private static NRegistryValue _MediaMapDirectory = null;
      private static NRegistryValue _FileMediaDirectory = null;


      /// <summary>
      /// Path relative to the hive name given at construction.
      /// </summary>
      private static String SettingsKeyName
      {
         get
         {
            return "Software\\Brirerel\\FirestreamerChanger\\CurrentVersion";
         }
      }


      public static NRegistryKey CurrentUserSettingsKey
      {
         get
         {
            return _CurrentUserSettingsKey;
         }
      }


      public static NRegistryValue MediaMapDirectory
      {
         get
         {
            return _MediaMapDirectory;
         }
      }


      public static NRegistryValue FileMediaDirectory
      {
         get
         {
            return _FileMediaDirectory;
         }
      }


      /// <summary>
      /// Runs once before any static member is first used; the key must be built first, since both
      /// values take it as their parent and would otherwise receive null.
      /// </summary>
      static RegistrySettings()
      {
         String keyName = SettingsKeyName;

         _CurrentUserSettingsKey = new NRegistryKey( "HKEY_CURRENT_USER", keyName );
         _MediaMapDirectory = new NRegistryValue( _CurrentUserSettingsKey, "MediaMapDirectory", RegistryValueKind.String, String.Empty );
         _FileMediaDirectory = new NRegistryValue( _CurrentUserSettingsKey, "FileMediaDirectory", RegistryValueKind.String, String.Empty );
      }
   }  // public abstract class RegistrySettings

}     // namespace Firestreamer.Driver
