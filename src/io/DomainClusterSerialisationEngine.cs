/*
 * Saves each domain cluster as one binary-formatted DomainClusterDB file, named by the cluster
 * name, in a directory relative to the working directory. serialise and deSerialiseDomainClusterDB
 * create that directory when needed. Listing, counting and deletion read the directory as it is
 * and return empty results or do nothing when it is absent. The static path fields are overwritten
 * by several methods and hold only the values of the last call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using PMisuseAn.io;

namespace PMisuseAn.io
{ 
    public class DomainClusterSerialisationEngine
    {
        /// <summary>
        /// The path resolves against the process's current working directory, so the store moves if
        /// the process starts somewhere else.
        /// </summary>
        static String activeDir = "..\\..\\Database\\DomainClusterDB";
        static String newPath = "";
        static String newFileName = "";
        static String _clusterName = "";        

        /// <summary>
        /// clusterName becomes the file name unchanged, so it must be a valid file name.
        /// </summary>
        public static void serialise(DomainClusterDB dcDB, String clusterName)
        {
            if (!Directory.Exists(activeDir))
            {
                Directory.CreateDirectory(activeDir);
            }
            newPath = Path.Combine(activeDir, "");
            _clusterName = clusterName;
            
            if (!Directory.Exists(newPath))
            {
                Directory.CreateDirectory(newPath);
            }            
            
            newFileName = clusterName;
            newPath = Path.Combine(newPath, newFileName);
            
            if (!File.Exists(newPath))
            {
                FileStream fsc = null;
                try
                {
                    fsc = File.Create(newPath);
                }
                finally
                {
                    fsc.Dispose();
                    GC.Collect();
                    fsc.Close();
                }
            }
            
            Stream fs = null;
            try
            {
                // FileMode.Create truncates an existing file, so no bytes from a longer earlier
                // save remain after the new data.
                fs = File.Open(newPath, FileMode.Create);
                var bf = new BinaryFormatter();
                bf.Serialize(fs, dcDB);
            }
            finally
            {
                if (fs != null)
                {
                    fs.Dispose();
                    fs.Close();
                }
            }
        }

        public static DomainClusterDB deSerialiseDomainClusterDB(String clusterName)
        {
            if (!Directory.Exists(activeDir))
            {
                Directory.CreateDirectory(activeDir);
            }
            newPath = Path.Combine(activeDir, "");
            _clusterName = clusterName;
            newFileName = clusterName;
            String filename = Path.Combine(newPath, newFileName);
            DomainClusterDB dcDB = null;
            bool notDone = true;
            int loopBreak = 0;
            // Tries up to 100 times with no delay and discards every exception, so a file held
            // briefly under another handle can still be read. A missing or corrupt file fails all
            // attempts.
            while (notDone && loopBreak < 100)
            {
                Stream fs = null;
                try
                {
                    loopBreak++;
                    fs = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.None);
                    var bf = new BinaryFormatter();
                    dcDB = (DomainClusterDB)bf.Deserialize(fs);
                    notDone = false;
                }
                catch
                {
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Dispose();
                        GC.Collect();
                        fs.Close();
                    }
                }
            }
            // Earlier exceptions are lost; callers see only this one.
            if (notDone)
                throw new Exception("Unable to deserialise file!");
            return dcDB;
        }

        /// <summary>
        /// Does nothing if the directory or file is absent, so deleting an unknown cluster is not
        /// an error.
        /// </summary>
        public static void deleteDomainClusterDB(String clusterName)
        {
            String newPath = Path.Combine(activeDir, "");
            if (Directory.Exists(newPath))
            {                
                String filename = Path.Combine(newPath, clusterName);
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
            }
        }

        /// <summary>
        /// Example: names "3", "10", "1" give [1, 3, 10], sorted by number rather than text. Each
        /// name must parse as a 16-bit integer, or Int16.Parse throws.
        /// </summary>
        public static int[] retrieveInteractionSeqNos(String[] interactionNames)
        {
            int[] seqNos = new int[interactionNames.Count()];
            int i = 0;
            foreach (String aName in interactionNames)
            {
                String tempNameStr = System.IO.Path.GetFileName(aName);
                int seqNo = Int16.Parse(tempNameStr);
                seqNos[i] = seqNo;
                i++;
            }
            Array.Sort(seqNos);
            return seqNos;
        }

        /// <summary>
        /// Returns every file name in the directory, one per cluster. The list is empty when the
        /// directory is missing.
        /// </summary>
        public static List<String> getDomainClusterList()
        {
            newPath = Path.Combine(activeDir, "");
            String[] filePaths = null;
            if (Directory.Exists(newPath))
            {
                filePaths = Directory.GetFiles(newPath);
            }
            List<String> domainClusterNames = new List<string>(); 
            if (filePaths != null)
            {
                foreach (String aPath in filePaths)
                {
                    String rawName = System.IO.Path.GetFileName(aPath);
                    domainClusterNames.Add(rawName);
                }
            }
            return domainClusterNames;
        }

        /// <summary>
        /// Counts the same files that getDomainClusterList names.
        /// </summary>
        public static int totalDomainClusters()
        {
            newPath = Path.Combine(activeDir, "");
            String[] filePaths = null;
            if (Directory.Exists(newPath))
            {
                filePaths = Directory.GetFiles(newPath);
                return filePaths.Count(); 
            }
            return 0;
        }
    }
}
