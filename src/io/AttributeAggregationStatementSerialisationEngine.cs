/*
 * Stores each aggregation statement database as a BinaryFormatter file, one per statement, under a
 * per-cluster folder below a fixed root, and reads, lists, counts and deletes those files. The
 * static fields newPath and _clusterName are shared by all methods and rewritten on each call.
 * totalAggregationStatements counts the cluster last set by serialise or
 * deSerialiseAttAggStatementDB, and serialise relies on it to name new files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Runtime.Serialization.Formatters.Binary;

namespace PMisuseAn.io
{
    public class AttributeAggregationStatementSerialisationEngine
    {
        /// <summary>
        /// Relative path, so it resolves against the process working directory. Each cluster is a
        /// subfolder and each statement is a file inside it.
        /// </summary>
        private static string activeDir = @"..\..\Database\AttributeAggregationStatementDB";


        private static string newPath = "";
        private static string newFileName = "";
        /// <summary>
        /// Read by totalAggregationStatements and as the fallback cluster in
        /// deleteAttributeAggregationDB.
        /// </summary>
        private static string _clusterName = "";


        public static void serialise(AttributeAggregationStatementDB aggStatDB,string clusterName)
        {

            if (!Directory.Exists(activeDir))
            {
                Directory.CreateDirectory(activeDir);
            }
            newPath = Path.Combine(activeDir, clusterName);
            // This must be set before the count on the next lines, because
            // totalAggregationStatements reads _clusterName. With 3 files already in the cluster,
            // the count is 3 and 4 is passed to GetUniqueName.
            _clusterName = clusterName;
            if (!Directory.Exists(newPath))
            {
                Directory.CreateDirectory(newPath);
            }
            // If GetUniqueName returns null, the empty string is used as the name.
            newFileName = RandomEngine.GetUniqueName(totalAggregationStatements() + 1)??"";

            newPath = Path.Combine(newPath,newFileName);

            if (!File.Exists(newPath))
            {
                using (FileStream fs = File.Create(newPath))
                {
                    fs.Dispose();
                    GC.Collect();
                    fs.Close();

                }
            }


            Stream SerialisationStream = null;



            try
            {
                // FileMode.Create truncates the file created above, and the whole database object
                // graph is then written to it. The finally block releases the stream even if
                // Serialize throws.
                SerialisationStream = File.Open(newPath, FileMode.Create);
              
               
            


                    BinaryFormatter bFormatter = new BinaryFormatter();
                    bFormatter.Serialize(SerialisationStream, aggStatDB);
                
 

            }
            finally
            {
                if (SerialisationStream != null)
                {
                    SerialisationStream.Dispose();

                    SerialisationStream.Close();
                }

            }
          

        }




        public static AttributeAggregationStatementDB deSerialiseAttAggStatementDB(string clusterName, string aggName)
        {
            if (!Directory.Exists(activeDir))
            {
                Directory.CreateDirectory(activeDir);
            }
            newPath = Path.Combine(activeDir, clusterName);
            _clusterName = clusterName;
            newFileName = aggName;

            string filePath = Path.Combine(newPath, newFileName);


            AttributeAggregationStatementDB aggStatDB = null;
            bool deSerialised = false;
            int count = 0;

            // Makes up to 100 attempts. Every exception is swallowed, including a missing file, a
            // sharing conflict or bad data, and the next attempt reopens the file with
            // FileShare.None. After the last failure a generic Exception is thrown.
            while (!deSerialised && count < 100)
            {



                Stream deSerialisationStream = null;



                try
                {
                    count++;
                    deSerialisationStream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.None);



                    BinaryFormatter bFormatter = new BinaryFormatter();
                   aggStatDB=(AttributeAggregationStatementDB)bFormatter.Deserialize(deSerialisationStream);
                    deSerialised = true;


                    
                }
                catch { }
                finally
                {
                    if (deSerialisationStream != null)
                    {
                        deSerialisationStream.Dispose();
                        GC.Collect();
                        deSerialisationStream.Close();
                    }

                }

            }

            if (!deSerialised)
                throw new Exception("Unable to deserialise file!");

            return aggStatDB;
            





        }


        public static void deleteAttributeAggregationDB(string aggName, string clusterName)
        {
            // A null clusterName falls back to the cluster used last. A missing folder or file is
            // ignored without error.
            string path = Path.Combine(activeDir, clusterName ?? _clusterName);
            if (Directory.Exists(path))
            {
                string filePath = Path.Combine(path, aggName);

                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }

            
        }


        /// <summary>
        /// Returns bare file names without directories, or an empty list when the cluster folder
        /// does not exist. This call also overwrites newPath.
        /// </summary>
        public static List<string> getAggregationStatementsList(string clusterName)
        {
            newPath = Path.Combine(activeDir, clusterName);
            string[] files = null;
            if (Directory.Exists(newPath))
            {
                files = Directory.GetFiles(newPath);
            }
            List<string> policiesList = new List<string>();

            if (files != null)
            {
                foreach (string _file in files)
                {
                    string _fileName = System.IO.Path.GetFileName(_file);
                    policiesList.Add(_fileName);
                }

            }
            return policiesList;
        }


        /// <summary>
        /// total number of aggregation statements for a particular cluster
        /// </summary>
        public static int totalAggregationStatements()
        {
            // Counts every file in the folder, whatever its name, and returns 0 when the folder is
            // missing.
            newPath = Path.Combine(activeDir,_clusterName);
            string[] files = null;
            if (Directory.Exists(newPath))
            {
                files = Directory.GetFiles(newPath);
                return (files.Count());
            }
            else
                return 0;
        }

    }
}
