/*
 * Saves and loads `StateMachineDB` objects as `BinaryFormatter` files under a relative database
 * directory, with one subdirectory per cluster and one file per state machine, named after it.
 * `serialise` and `deSerialiseStateMachineDB` build the path from the cluster and machine names;
 * `deleteStateMachineDB` and `getStateMachineList` use the same layout. The static fields are
 * shared across calls, and each save or load records its cluster in `_clusterName`.
 * `totalStateMachines` counts that recorded cluster, so its result depends on which cluster was
 * saved or loaded last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;  
using System.IO;
using System.Text.RegularExpressions;
using System.Runtime.Serialization.Formatters.Binary;

namespace PMisuseAn.io
{
    public class StateMachineSerialisationEngine
    {
        /// <summary>
        /// This path is resolved against the process's current working directory, so the stored
        /// files move if the program is started from elsewhere.
        /// </summary>
        private static string activeDir = "..\\..\\Database\\StateMachineDB";

        private static string newPath = "";
        private static string newFileName = "";

        /// <summary>
        /// This holds the cluster from the latest `serialise` or `deSerialiseStateMachineDB` call.
        /// It starts empty, and `Path.Combine` with an empty second part returns `activeDir`, so
        /// the count would then cover files in the root directory.
        /// </summary>
        private static string _clusterName = "";

        /// <summary>
        /// This creates any missing directories, then writes to
        /// `activeDir/clusterName/stateMachineName`. For example, ("m1", "c1") writes
        /// `..\..\Database\StateMachineDB\c1\m1`.
        /// </summary>
        public static void serialise(string stateMachineName, string clusterName, StateMachineDB stateMachineDB)
        {
            if (!Directory.Exists(activeDir))
            {
                Directory.CreateDirectory(activeDir);
            }
            newPath = System.IO.Path.Combine(activeDir, clusterName);
            _clusterName = clusterName;

            if (!Directory.Exists(newPath))
            {
                Directory.CreateDirectory(newPath);
            }

            newFileName = stateMachineName;
            newPath = System.IO.Path.Combine(newPath, newFileName);

            if (!File.Exists(newPath))
            {
                using (FileStream fs = File.Create(newPath))
                {
                }
                System.GC.Collect();
            }

            Stream stream = null;
            try
            {
                // `FileMode.Create` truncates an existing file, so a shorter new object leaves
                // none of the older, longer content behind.
                stream = File.Open(newPath, FileMode.Create);
                BinaryFormatter bformatter = new BinaryFormatter();
                bformatter.Serialize(stream, stateMachineDB);
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
        }

        /// <summary>
        /// This reads the file that `serialise` wrote for the same cluster and machine name. Each
        /// exception is discarded and the read is retried; after 100 failed attempts the loop ends
        /// with `maxCount` at 100 and null is returned.
        /// </summary>
        public static StateMachineDB deSerialiseStateMachineDB(string clusterName, string machineName)
        {
            if (!Directory.Exists(activeDir))
            {
                Directory.CreateDirectory(activeDir);
            }
            newPath = System.IO.Path.Combine(activeDir, clusterName);
            _clusterName = clusterName;
            newFileName = machineName;

            string path = System.IO.Path.Combine(newPath, newFileName);

            StateMachineDB returnStateMachineDB = null;

            bool flag = false;
            int maxCount = 0;
            while (!flag && maxCount < 100)
            {
                Stream stream = null;
                try
                {
                    maxCount++; //Hack to work around out of memory error
                    // `FileShare.None` requests exclusive access, so the open fails while another
                    // handle has the file, and the loop then tries again.
                    stream = File.Open(path, FileMode.Open,
                                                    FileAccess.Read, FileShare.None);
                    BinaryFormatter bformatter = new BinaryFormatter();
                    returnStateMachineDB = (StateMachineDB)bformatter.Deserialize(stream);
                    flag = true;
                }
                catch{}
                finally
                {
                    if (stream != null)
                    {
                        stream.Dispose();
                        System.GC.Collect();
                        stream.Close();
                    }
                }
            }
            if (maxCount > 100)
                throw new Exception("Unable to deserialise file!");

            return returnStateMachineDB;
        }

        /// <summary>
        /// A missing cluster directory or machine file is ignored rather than reported.
        /// </summary>
        public static void deleteStateMachineDB(string stateMachineName, string clusterName)
        {
            string dir = System.IO.Path.Combine(activeDir, clusterName);
            if (Directory.Exists(dir))
            {
                string del_path = System.IO.Path.Combine(dir, stateMachineName);
                if (File.Exists(del_path))
                {
                    File.Delete(del_path);
                }
            }
        }

        ///<summary>
        /// Get the list of all state-machine stored in this cluster.
        /// </summary>
        public static List<string> getStateMachineList(string clusterName)
        {
            // Bare file names are returned, which match the machine names given to `serialise`. A
            // missing cluster gives an empty list, and `_clusterName` is left unchanged.
            newPath = System.IO.Path.Combine(activeDir, clusterName);
            string[] fileArray = null;
            if (Directory.Exists(newPath)) //if the dir exists
            {
                fileArray = Directory.GetFiles(newPath);
            }

            List<string> stateMachineDBList = new List<string>();
            if (fileArray != null)
            {
                foreach (string s in fileArray)
                {
                    string name_ = System.IO.Path.GetFileName(s);
                    stateMachineDBList.Add(name_);
                }
            }
            return stateMachineDBList;
        }

        ///<summary>
        /// Get the total number of state-machine in the cluster.
        /// </summary>
        public static int totalStateMachines()
        {
            // Files are counted in the last saved or loaded cluster, not in one passed by the
            // caller.
            newPath = System.IO.Path.Combine(activeDir, _clusterName);
            string[] fileArray = null;
            if (Directory.Exists(newPath)) //if the dir exists
            {
                fileArray = Directory.GetFiles(newPath);
                return fileArray.Count();
            }
            else
                return 0;
        }
    }
}
