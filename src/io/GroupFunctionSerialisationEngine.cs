/*
 * Stores GroupFunctionDB objects as BinaryFormatter files, one file per group function inside one
 * folder per cluster, under a directory relative to the working directory, and reads, deletes,
 * lists and counts them. All methods are static and share the fields newPath, newFileName and
 * _clusterName. serialise and deSerialiseGroupFunctionDB set _clusterName, and totalGroupFunctions
 * counts files in that cluster, so its result depends on which of those ran last. Reads retry up
 * to 100 times and throw if none succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace PMisuseAn.io {
    public class GroupFunctionSerialisationEngine {

        /// <summary>
        /// Relative path, resolved against the process working directory rather than the
        /// executable's location.
        /// </summary>
        static String activeDir = @"..\..\Database\GroupFunctionDB";

        static String newPath = "";
        static String newFileName = "";
        /// <summary>
        /// Empty until serialise or deSerialiseGroupFunctionDB runs; Path.Combine with an empty
        /// second part returns activeDir itself, so totalGroupFunctions called first counts the
        /// files directly in activeDir.
        /// </summary>
        static String _clusterName = "";

        public static void serialise(String groupFunctionName, String clusterName, GroupFunctionDB groupFunctionDB) {

            if (!Directory.Exists(activeDir)) { Directory.CreateDirectory(activeDir); }
            // The cluster name becomes a folder and the group function name the file name, so both
            // must be valid path parts.
            newPath = Path.Combine(activeDir, clusterName);
            _clusterName = clusterName;
            if (!Directory.Exists(newPath)) { Directory.CreateDirectory(newPath); }
            newFileName = groupFunctionName;
            newPath = Path.Combine(newPath, newFileName);

            if (!File.Exists(newPath)) { using (FileStream _ = File.Create(newPath)) { } GC.Collect(); }

            // FileMode.Create truncates an existing file, so an earlier, longer save leaves no
            // trailing bytes after the new object.
            using (Stream stream = File.Open(newPath, FileMode.Create)) {
                BinaryFormatter bin = new BinaryFormatter();
                bin.Serialize(stream, groupFunctionDB);
            }

        }

        public static GroupFunctionDB deSerialiseGroupFunctionDB(String clusterName, String groupFunctionName) {
            if (!Directory.Exists(activeDir)) { Directory.CreateDirectory(activeDir); }
            newPath = Path.Combine(activeDir, clusterName);
            _clusterName = clusterName;
            newFileName = groupFunctionName;
            // The file path goes to a local while the shared newPath keeps the cluster folder;
            // unlike serialise, this does not create the cluster folder.
            String newPath2 = Path.Combine(newPath, newFileName);
            GroupFunctionDB groupFunctionDB = null;

            Boolean is_read = false;
            int max_attempts = 0;
            while(!is_read && max_attempts < 100){
                try{
                    max_attempts++;
                    // FileShare.None asks for exclusive access, so the open fails while another
                    // handle is open on the file; that exception, like a missing file or
                    // unreadable data, is caught and the loop tries again at once with no delay.
                    using (Stream stream = File.Open(newPath2, FileMode.Open, FileAccess.Read, FileShare.None)){
                        BinaryFormatter bin = new BinaryFormatter();
                        groupFunctionDB = (GroupFunctionDB)bin.Deserialize(stream);
                        is_read = true;
                     }
                } catch {
                } finally {
                    GC.Collect();
                }
               
            }
           
 
            // The loop stops at 100 attempts; if the file was still not read, the method throws
            // instead of returning null.
            if (!is_read) { throw new Exception("Unable to deserialise file!");  }

            return groupFunctionDB;
        }
      

        /// <summary>
        /// Takes the group function name first, the reverse order of deSerialiseGroupFunctionDB;
        /// its locals shadow the static fields, so it changes no shared state, and it does nothing
        /// when the folder or file is absent.
        /// </summary>
        public static void deleteGroupFunctionDB(String groupFunctionName, String clusterName) {

            String newPath = Path.Combine(activeDir, clusterName);

            if (Directory.Exists(newPath)) {
                String newFileName = Path.Combine(newPath, groupFunctionName);
                 if (File.Exists(newFileName)) {
                     File.Delete(newFileName);
                }
            }
        }

        public static List<String> getGroupFunctionList(String clusterName) {

            // Sets the shared newPath but not _clusterName, so a later totalGroupFunctions still
            // counts the cluster of the last save or load.
            newPath = Path.Combine(activeDir, clusterName);
            
            String[] groups = null;
            
            if (Directory.Exists(newPath)) {
                groups = Directory.GetFiles(newPath);
            }

            List<String> files = new List<string>();

            if (groups != null) {
                foreach (String file_ in groups) {
                    // Keeps only the file name, i.e. the group function name
                    // used when saving.
                    String tmp_ = System.IO.Path.GetFileName(file_);
                    files.Add(tmp_);
                }                   
            }
            // Empty when the cluster folder does not exist.
            return files;
        }

        public static int totalGroupFunctions() {
            newPath = Path.Combine(activeDir, _clusterName);

            String[] groups = null;

            if (Directory.Exists(newPath)) {
                groups = Directory.GetFiles(newPath);
                return groups.Count();
            } else return 0;

        }
    }
}
