/*
 * Keeps each AttributeDB as one binary file named after its attribute, inside a folder per cluster
 * under a fixed database path, and can read, delete, list and count those files. The methods share
 * static path fields. totalAttributes counts the folder of whichever cluster serialise or
 * deSerialiseAttributeDB handled last, so its result depends on the order of calls. Reading makes
 * at most 100 attempts and returns null if none succeeds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PMisuseAn.io {
    public class AttributeSerialisationEngine {
        /// <summary>
        /// The path is relative to the process's current directory, so the files land two folder
        /// levels above wherever the program runs.
        /// </summary>
        static String activeDir = "..\\..\\Database\\AttributeDB";

        static String newPath = "";
        static String newFileName = "";
        /// <summary>
        /// Holds the cluster of the last serialise or deserialise call. totalAttributes relies on
        /// it, and getAttributesList does not update it.
        /// </summary>
        static String _clusterName = "";
        /// <summary>
        /// Creates the cluster folder if needed, then writes the binary form of attributeDB to the
        /// file named attributeName. Saving the same name again replaces the earlier record.
        /// </summary>
        public static void serialise(String attributeName, String clusterName, AttributeDB attributeDB) {

            if (!Directory.Exists(activeDir)) {
                System.IO.Directory.CreateDirectory(activeDir);
            }
            newPath = System.IO.Path.Combine(activeDir, clusterName);
            _clusterName = clusterName;

            if (!System.IO.Directory.Exists(newPath)) {
                System.IO.Directory.CreateDirectory(newPath);
            }

            newFileName = attributeName;
            newPath = System.IO.Path.Combine(newPath, newFileName);

            if (!System.IO.File.Exists(newPath)) {
                System.IO.FileStream nfile = null; ;

                try {
                    nfile = System.IO.File.Create(newPath);
                } finally {
                    nfile.Dispose();
                    System.GC.Collect();
                    nfile.Close();
                }
            }
            System.IO.Stream stream = null;
            try {
                // FileMode.Create truncates an existing file, so no bytes from a longer earlier
                // record are left behind.
                stream = System.IO.File.Open(newPath, System.IO.FileMode.Create);
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bformatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                bformatter.Serialize(stream, attributeDB);
            } finally {
                if (stream != null) {
                    stream.Dispose();
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// The parameters come as cluster then attribute, which is the reverse of the order used by
        /// serialise and deleteAttributeDB.
        /// </summary>
        public static AttributeDB deSerialiseAttributeDB(String clusterName, String attributeName) {
            if (!System.IO.Directory.Exists(activeDir)) {
                System.IO.Directory.CreateDirectory(activeDir);
            }
            newPath = System.IO.Path.Combine(activeDir, clusterName);
            _clusterName = clusterName;

            newFileName = attributeName;
            String actualPath = System.IO.Path.Combine(newPath, newFileName);
            AttributeDB attributeDB = null;

            bool done = false;
            int i = 0;
            while (!done && i < 100) {
                System.IO.Stream stream = null;
                try {
                    i++;
                    // FileShare.None makes the open fail while another stream holds the file. A
                    // missing file or an unreadable record also throws. Each of these lands in the
                    // empty catch, and the loop retries at once with no delay.
                    stream = System.IO.File.Open(actualPath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bformatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    attributeDB = (AttributeDB)bformatter.Deserialize(stream);
                    done = true;
                } catch {
                    //try again
                } finally {
                    if (stream != null) {
                        stream.Dispose();
                        System.GC.Collect();
                        stream.Close();
                    }
                }
            }
            if (i > 100) throw new Exception("Unable to deserialise file!");
            return attributeDB;
        }

        /// <summary>
        /// Does nothing when the cluster folder or the file is absent. It builds its paths in
        /// locals, so it leaves the shared static fields untouched.
        /// </summary>
        public static void deleteAttributeDB(String attributeName, String clusterName) {
            String m_newPath = System.IO.Path.Combine(activeDir, clusterName);
            if (System.IO.Directory.Exists(m_newPath)) {
                String m_newFileName = attributeName;
                m_newPath = System.IO.Path.Combine(m_newPath, m_newFileName);

                if (System.IO.File.Exists(m_newPath)) {
                    System.IO.File.Delete(m_newPath);
                }
            }
        }
        /// <summary>
        /// Returns the names of the files in the cluster's folder, which are the attribute names
        /// given to serialise. An unknown cluster gives an empty list. It overwrites newPath but
        /// not _clusterName.
        /// </summary>
        public static List<String> getAttributesList(String clusterName) {

            newPath = System.IO.Path.Combine(activeDir, clusterName);
            String[] files = null;

            if (System.IO.Directory.Exists(newPath)) {
                files = System.IO.Directory.GetFiles(newPath);
            }

            List<String> fNames = new List<String>();
            if (files != null) {
                foreach (String fil in files) {
                    String fName = System.IO.Path.GetFileName(fil);
                    fNames.Add(fName);//gets the file name associated with selected project clusterName
                }
            }
            return fNames;
        }
        /// <summary>
        /// Example: after serialise("a","c1",x) and then getAttributesList("c2"), this still counts
        /// the files of c1, because only _clusterName is used. Before any such call _clusterName is
        /// empty, so Path.Combine yields the base folder and the files directly in it are counted.
        /// </summary>
        public static int totalAttributes() {

            newPath = System.IO.Path.Combine(activeDir, _clusterName); 
            String[] files = null;

            if (System.IO.Directory.Exists(newPath)) {
                files = System.IO.Directory.GetFiles(newPath);
                return files.Count();
            
            }
            return 0;
        }
    }
}
