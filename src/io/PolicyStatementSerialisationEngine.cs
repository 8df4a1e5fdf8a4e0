/*
 * Stores PolicyStatementDB objects as BinaryFormatter files, one per statement, in a folder per
 * cluster under the relative path activeDir, resolved against the working directory. All members
 * are static and share newPath, newFileName and _clusterName, which each call overwrites.
 * totalPolicyStatements counts the files of whichever cluster the last serialise or
 * deSerialisePolicyStatementDB call stored, so serialise sets _clusterName before counting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

using PMisuseAn;

namespace PMisuseAn.io
{
    public class PolicyStatementSerialisationEngine
    {
        static String activeDir = @"..\..\Database\PolicyStatementDB";
        static String newPath = "";
        static String newFileName = "";
        static String _clusterName = "";

        public static void serialise(PolicyStatementDB policyStatDB, string clusterName)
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


            // The name is derived from the current file count plus one, e.g. 4 existing files pass
            // 5; a null result becomes an empty string.
            newFileName = RandomEngine.GetUniqueName(totalPolicyStatements() + 1) ?? "";
            newPath = Path.Combine(newPath, newFileName);

            if (!File.Exists(newPath))
            {
                FileStream f = null;
                try
                {
                    f = File.Create(newPath);


                }
                finally
                {
                    if (f != null)
                    {
                        f.Dispose();
                        GC.Collect();
                        f.Close();
                    }


                }

            }

            Stream s = null;
            try
            {

                // FileMode.Create truncates the file, so an existing file of that name is
                // overwritten.
                s = File.Open(newPath, FileMode.Create);
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(s, policyStatDB);


            }
            finally
            {
                if (s != null)
                {
                    s.Dispose();
                    s.Close();

                }

            }

        }


        public static PolicyStatementDB deSerialisePolicyStatementDB(string clusterName, string policyName)
        {
            if (!Directory.Exists(activeDir))
            {
                Directory.CreateDirectory(activeDir);

            }

            newPath = Path.Combine(activeDir, clusterName);
            _clusterName = clusterName;
            newFileName = policyName;
            string filePath = Path.Combine(newPath, newFileName);
            PolicyStatementDB policyStatDB = null;

            bool tryAccess = false;
            int iterations = 0;
            // Retries the open and read up to 100 times back to back and swallows every exception.
            // A missing file, a lock held elsewhere or content that is not a PolicyStatementDB
            // each count as a failed attempt.
            while (!tryAccess && iterations < 100)
            {
                Stream s = null;
                try
                {
                    iterations++;
                    // FileShare.None blocks any other open of the file while it is being read.
                    s = File.Open(filePath, FileMode.Open,FileAccess.Read, FileShare.None);
                    BinaryFormatter formatter = new BinaryFormatter();
                    policyStatDB = (PolicyStatementDB)formatter.Deserialize(s);
                    tryAccess = true;

                }
                catch
                {
                }
                finally
                {
                    if (s != null)
                    {
                        if (s != null)
                        {
                            s.Dispose();
                            GC.Collect();
                            s.Close();

                        }
                    }

                }
            }

            // The caller gets an exception only after all 100 attempts fail.
            if (!tryAccess)
                throw new Exception("Unable to deserialise file!");

            return policyStatDB;
        }



        /// <summary>
        /// Does nothing when the cluster folder or the file is absent.
        /// </summary>
        public static void deletePolicyStatementDB(string policyName, string clusterName)
        {
            string clusterPath = Path.Combine(activeDir, clusterName);

            if (Directory.Exists(clusterPath))
            {
                String fileNamePath = Path.Combine(clusterPath, policyName);

                if (File.Exists(fileNamePath))
                {
                    File.Delete(fileNamePath);
                }
            }


        }





        /// <summary>
        /// Returns the bare file names in the cluster folder, which are the policy names the
        /// deserialise and delete methods take, or an empty list if the folder is missing.
        /// Overwrites newPath but not _clusterName.
        /// </summary>
        public static List<string> getPolicyStatementsList(string clusterName)
        {
            newPath = Path.Combine(activeDir, clusterName);
            string[] files = null;
            if (Directory.Exists(newPath))
            {
                files = Directory.GetFiles(newPath);
            }

            List<string> policyName = new List<string>();

            if (files != null)
            {
                foreach (string f in files)
                {
                    String name = System.IO.Path.GetFileName(f);

                    policyName.Add(name);
                }
            }

            return policyName;
        }




        /// <summary>
        /// Counts the files in the folder of the cluster last stored in _clusterName, or returns 0
        /// if that folder does not exist.
        /// </summary>
        public static int totalPolicyStatements()
        {
            newPath = Path.Combine(activeDir, _clusterName);
            String[] files = null;
            if (Directory.Exists(newPath))
            {
                files = Directory.GetFiles(newPath);
                return files.Count();
            }
            else return 0;

        }




    }




}
