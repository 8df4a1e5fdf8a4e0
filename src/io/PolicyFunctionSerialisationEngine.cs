/*
 * Stores each policy function's PolicyFunctionDB as a BinaryFormatter file named after the
 * function, inside a per-cluster folder under activeDir, and reads, deletes, lists and counts
 * those files. Every method is static and reuses the shared static path fields.
 * totalPolicyFunctions takes no cluster argument and relies on _clusterName, which only serialise
 * and deSerialisePolicyFunctionDB set. One of those two must therefore run first for the count to
 * cover the intended cluster.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Runtime.Serialization.Formatters.Binary;

namespace PMisuseAn.io
{
    public class PolicyFunctionSerialisationEngine
    {


        /// <summary>
        /// Relative path, resolved against the process working directory. For cluster "c1" and
        /// function "f1", the file is ..\..\Database\PolicyFunctionDB\c1\f1.
        /// </summary>
        private static String activeDir = "..\\..\\Database\\PolicyFunctionDB";
        private static String newPath = "";
        private static String newFileName = "";
        /// <summary>
        /// Remembers the cluster for totalPolicyFunctions. It stays empty until serialise or
        /// deSerialisePolicyFunctionDB runs, and while it is empty the count looks in activeDir
        /// itself.
        /// </summary>
        private static String _clusterName = "";

        public static void serialise(String policyFunctionName, String clusterName,PolicyFunctionDB policyFunctionDB)
        {
            if (!Directory.Exists(activeDir))
            {
                Directory.CreateDirectory(activeDir);
            }
            newPath = Path.Combine(activeDir, clusterName);
            
            _clusterName = clusterName;
            
            
            if (!Directory.Exists(newPath))
            {
                Directory.CreateDirectory(newPath);

            }
            newFileName = policyFunctionName;

            newPath = Path.Combine(newPath, newFileName);


            if (!System.IO.File.Exists(newPath))
            {
                FileStream fcreate = null;
                try
                {
                    
                        fcreate = File.Create(newPath);

                }
                finally
                {
                    if (fcreate != null)
                    {
                        fcreate.Dispose();

                        GC.Collect();

                        fcreate.Close();
                    }

                }
            }
            Stream stream = null;
            try
            {
                

                // FileMode.Create truncates an existing file, so saving a function replaces its
                // earlier content entirely.
                stream = File.Open(newPath, FileMode.Create);
                BinaryFormatter formatter = new BinaryFormatter();

                formatter.Serialize(stream, policyFunctionDB);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                    
                    stream.Close();
                }
            }
            

        }




        /// <summary>
        /// Takes the cluster first, the reverse of serialise and deletePolicyFunctionDB. It creates
        /// only activeDir, not the cluster folder. It opens the file with FileShare.None. If the
        /// file holds another type, the cast throws inside the retry loop, and that counts as a
        /// failed attempt.
        /// </summary>
        public static PolicyFunctionDB deSerialisePolicyFunctionDB(String clusterName, String policyFunctionName)
        {
            if (!Directory.Exists(activeDir))
            {
                Directory.CreateDirectory(activeDir);
            }

            newPath = Path.Combine(activeDir, clusterName);
            _clusterName = clusterName;

            newFileName = policyFunctionName;
            String myPath = Path.Combine(newPath, newFileName);

            PolicyFunctionDB db = null;
            bool found = false;

            int recirsiveLimit = 0;

            // Makes up to 100 attempts. Any exception, such as the file being locked or missing,
            // just leads to another try. If no attempt succeeds, the method throws.
            while (!found && recirsiveLimit < 100)
            {
                Stream stream = null;
                try
                {
                    recirsiveLimit++;

                    stream = File.Open(myPath, FileMode.Open, FileAccess.Read, FileShare.None);
                    BinaryFormatter formatter = new BinaryFormatter();

                    db = (PolicyFunctionDB)formatter.Deserialize(stream);

                    found = true;
                    
                }
                catch
                {
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Dispose();
                        GC.Collect();
                        stream.Close();
                    }
                }
            }

            if (!found)
                throw new Exception("Unable to deserialise file!");

            return db;

        }



        






        /// <summary>
        /// Does nothing when the cluster folder or the file is missing, and leaves _clusterName
        /// unchanged.
        /// </summary>
        public static void deletePolicyFunctionDB(String policyFunctionName, String clusterName)
        {
            String actorDirTemp = Path.Combine(activeDir, clusterName);

            if (Directory.Exists(actorDirTemp))
            {
                String filePath = Path.Combine(actorDirTemp, policyFunctionName);
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
        }



        /// <summary>
        /// Returns an empty list, never null, when the cluster folder is missing. Every file in the
        /// folder is listed, whatever its content.
        /// </summary>
        public static List<String> getPolicyFunctionList(String clusterName)
        {
            // Overwrites newPath but not _clusterName, so it does not change which cluster
            // totalPolicyFunctions counts.
            newPath = Path.Combine(activeDir, clusterName);

            String[] files = null;
            if (Directory.Exists(newPath))
            {
                files = Directory.GetFiles(newPath);
            }


            List<String> functionNames = new List<String>();

            if (files != null)
            {

                foreach (String file in files)
                {
                    // Keeps the file name and so the
                    // function name given to serialise.
                    String aFileName = System.IO.Path.GetFileName(file);

                    functionNames.Add(aFileName);
                }
            }
            return functionNames;

        }

        /// <summary>
        /// Counts files for the cluster last passed to serialise or deSerialisePolicyFunctionDB. Returns 0
        /// when that folder is missing.
        /// </summary>
        public static int totalPolicyFunctions()
        {

            newPath = Path.Combine(activeDir, _clusterName);
            String[] files = null;
            if (Directory.Exists(newPath))
            {
                files = Directory.GetFiles(newPath);
                return files.Count();
            }
            else
                return 0;

        }







    }
}
