/*
 * Copies fifteen local configuration values into a hidden text file and restores them from it
 * later. The file sits in the folder that contains the application folder. CreateBU writes one
 * labelled entry per value, but only when no backup file exists yet. LoadBU reads each key=value
 * line, writes every value back under its database key, and then deletes the file. The short
 * constants are the database keys; the file's own keys come from resource strings.
 */
using IXRIVEX.Auxiliar.Controllers;
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace IXRIVEX.Auxiliar.Utils {
    public class LocalBBDDUtils {
        public const string _salto = "\r\n";

        /// <summary>
        /// Configuration keys passed to the local database. CreateBU reads all fifteen and LoadBU
        /// writes all fifteen back.
        /// </summary>
        public const string SYSTEM_DATE = "SD";
        public const string LICENSE_NUMBER = "LN";
        public const string CHECK_NUMBER = "CN";
        public const string MODE = "M";
        public const string INSTANTANEA_SERVICE = "IS";
        public const string LOTE_SERVICE = "LS";
        public const string JOBS = "J";
        public const string WINDOWS_USER = "WU";
        public const string VERSION = "CV";
        public const string GRUPO_ACTUALIZACION = "UG";
        public const string EXISTS_NEW_VERSION = "HNV";
        public const string NEW_IXRIVEX_VERSION = "NV";
        public const string DEFAULT_FOLDER_PATH = "DFP";
        public const string DAYS_JOBS_SAVE = "DJS";
        public const string DAYS_LOGS_SAVE = "DLS";

        public static string BU_FILE = StringResources.Get(-108790141);
        /// <summary>
        /// String.Replace removes every occurrence of the folder name from the application path,
        /// not only the last one, before the file name is appended.
        /// </summary>
        public static string BU_FILE_PATH = AppHelper.AppFolder.Replace(AppHelper.AppFolderName, string.Empty) + BU_FILE;

        public static bool ExistsBU() {            
            return File.Exists(BU_FILE_PATH);
        }

        public static bool HasContent() {
            // FileInfo.Length throws when the file is missing, so callers check ExistsBU first.
            return new System.IO.FileInfo(BU_FILE_PATH).Length > 0;
        }

        // creates the backup file.
        private static FileStream CreateBackupFile() {
            // Returns null when a backup already exists, so an existing file is never overwritten.
            if (!ExistsBU()) {
                return File.Create(BU_FILE_PATH);
            }
            return null;
        }

        private static void DeleteBackupFile() {
            // Retries ten times, a tenth of a second apart; a file that stays locked is left in
            // place.
            for (int i = 0; i < 10 && ExistsBU(); i++) {
                try {
                    File.Delete(BU_FILE_PATH);
                } catch (Exception ex) {
                    AppHelper.LogError(typeof(LocalBBDDUtils), StringResources.Get(-108790114), ex);
                    System.Threading.Thread.Sleep(100);
                }
            }            
        }

        // Backup of the local_DB in a file
        // KEY=VALUE (format)
        public static void CreateBU() {            
            // With a backup already present, CreateBU returns without reading the database.
            FileStream fs = CreateBackupFile();
            if (fs == null) {                
                return;
            }
            try {
                LocalBBDDConnection _localbbdd = new LocalBBDDConnection();

                System.IO.FileInfo file = new System.IO.FileInfo(BU_FILE_PATH);
                // Setting Attributes replaces all existing attributes with Hidden alone.
                file.Attributes = FileAttributes.Hidden;

                // GetBytes does not add the byte-order mark, so the file starts with the first
                // label. Each value follows its resource label, and a closing resource string
                // follows the last value.
                byte[] info = new UTF8Encoding(true).GetBytes(
                    StringResources.Get(-108790088) + _localbbdd.SelectConfigurationData(SYSTEM_DATE)
                    + StringResources.Get(-108790194) + _localbbdd.SelectConfigurationData(LICENSE_NUMBER)
                    + StringResources.Get(-108790190) + _localbbdd.SelectConfigurationData(CHECK_NUMBER)
                    + StringResources.Get(-108790170) + _localbbdd.SelectConfigurationData(WINDOWS_USER)
                    + StringResources.Get(-108790163) + _localbbdd.SelectConfigurationData(INSTANTANEA_SERVICE)
                    + StringResources.Get(-108790159) + _localbbdd.SelectConfigurationData(LOTE_SERVICE)
                    + StringResources.Get(-108790267) + _localbbdd.SelectConfigurationData(MODE)
                    + StringResources.Get(-108790264) + _localbbdd.SelectConfigurationData(JOBS)
                    + StringResources.Get(-108790244) + _localbbdd.SelectConfigurationData(VERSION)
                    + StringResources.Get(-108790240) + _localbbdd.SelectConfigurationData(GRUPO_ACTUALIZACION)
                    + StringResources.Get(-108790220) + _localbbdd.SelectConfigurationData(EXISTS_NEW_VERSION)
                    + StringResources.Get(-108790215) + _localbbdd.SelectConfigurationData(NEW_IXRIVEX_VERSION)
                    + StringResources.Get(-108789811) + _localbbdd.SelectConfigurationData(DEFAULT_FOLDER_PATH)
                    + StringResources.Get(-108789794) + _localbbdd.SelectConfigurationData(DAYS_JOBS_SAVE)
                    + StringResources.Get(-108789789) + _localbbdd.SelectConfigurationData(DAYS_LOGS_SAVE)
                    + StringResources.Get(-108804405));
                // The finally block disposes the stream on both paths. A failed backup is deleted
                // and its error passed on, so the caller does not go on without one.
                fs.Write(info, 0, info.Length);
            } catch (Exception ex) {
                AppHelper.LogError(typeof(LocalBBDDUtils), StringResources.Get(-108789772), ex);
                // The stream is closed before the delete so that the open handle does not block
                // it.
                fs.Dispose();
                File.Delete(BU_FILE_PATH);
                throw;
            } finally {
                if (fs != null) {
                    fs.Dispose();
                }
            }
        }

        public static void LoadBU() {
            // With no backup file there is nothing to restore and the database is left untouched.
            if (!ExistsBU()) {
                return;
            }
            Hashtable entries = ReadKeyValVars(BU_FILE_PATH);
            // An empty table means nothing can be restored, so the file is removed and no database
            // write happens.
            if(entries.Count <= 0) {
                DeleteBackupFile();
                return;
            }

            LocalBBDDConnection _localbbdd = new LocalBBDDConnection();
            // A key missing from the file makes ToString throw on null. Values saved before that
            // point stay saved, and the file is not deleted.
            _localbbdd.SaveConfigurationData(SYSTEM_DATE, entries[StringResources.Get(-108789863)].ToString());
            _localbbdd.SaveConfigurationData(LICENSE_NUMBER, entries[StringResources.Get(-108789842)].ToString());
            _localbbdd.SaveConfigurationData(CHECK_NUMBER, entries[StringResources.Get(-108789833)].ToString());
            _localbbdd.SaveConfigurationData(WINDOWS_USER, entries[StringResources.Get(-108790965)].ToString());
            _localbbdd.SaveConfigurationData(INSTANTANEA_SERVICE, entries[StringResources.Get(-108789828)].ToString());
            _localbbdd.SaveConfigurationData(LOTE_SERVICE, entries[StringResources.Get(-108789947)].ToString());
            _localbbdd.SaveConfigurationData(MODE, entries[StringResources.Get(-108790861)].ToString());
            _localbbdd.SaveConfigurationData(JOBS, entries[StringResources.Get(-108789942)].ToString());
            _localbbdd.SaveConfigurationData(VERSION, entries[StringResources.Get(-108789933)].ToString());
            _localbbdd.SaveConfigurationData(GRUPO_ACTUALIZACION, entries[StringResources.Get(-108789928)].ToString());
            _localbbdd.SaveConfigurationData(EXISTS_NEW_VERSION, entries[StringResources.Get(-108789919)].ToString());
            _localbbdd.SaveConfigurationData(NEW_IXRIVEX_VERSION, entries[StringResources.Get(-108789897)].ToString());
            _localbbdd.SaveConfigurationData(DEFAULT_FOLDER_PATH, entries[StringResources.Get(-108789892)].ToString());
            _localbbdd.SaveConfigurationData(DAYS_JOBS_SAVE, entries[StringResources.Get(-108790014)].ToString());
            _localbbdd.SaveConfigurationData(DAYS_LOGS_SAVE, entries[StringResources.Get(-108790008)].ToString());

            // Deleting only after all fifteen values are saved means a later LoadBU does not
            // restore the same backup again.
            DeleteBackupFile();
        }

        // return all entries from backup file
        private static Hashtable ReadKeyValVars(string FilePath) {
            Hashtable _entries = new Hashtable();
            // Each line is split at every '=', and only the first two pieces are kept, so "A=b=c"
            // stores A as "b". A line with no '=', such as an empty one, makes entry[1] throw. A
            // repeated key makes Add throw.
            string[] lines = File.ReadAllLines(FilePath);
            foreach (string line in lines) {
                string[] entry = line.Split('=');
                _entries.Add(entry[0], entry[1]);
            }
            return _entries;
        }
    }
}
