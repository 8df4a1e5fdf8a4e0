using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using PMisuseAn.behaviour.model;
using System.Text.RegularExpressions;



namespace PMisuseAn.io
{
    /// <summary>
    /// Stores each GroupDB as one binary-formatted file named after the group. Files sit in a
    /// folder per cluster below activeDir, a path relative to the working directory.
    /// </summary>
    public class GroupSerialisationEngine
    {
        static string activeDir = @"..\..\Database\GroupDB";
        static string newPath = "";
        static string newFileName = "";
        /// <summary>
        /// Holds the cluster last passed to serialise or deSerialiseGroupDB. totalGroups counts
        /// files in that cluster, so it returns 0 until one of those has run.
        /// </summary>
        static string _clusterName = "";

        public static void serialise(string groupName, string clusterName, GroupDB groupDB)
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

            newFileName = groupName;
            //create the path to the file
            newPath = Path.Combine(newPath, newFileName);


            // An empty file is made first if none exists. FileMode.Create below truncates existing
            // content, so each save replaces the whole group.
            if (!File.Exists(newPath))
            {
                FileStream fs = null;
                try
                {
                    fs = File.Create(newPath);
                }
                finally
                {
                    fs.Dispose();
                    GC.Collect();
                    fs.Close();
                }
            }

            Stream s = null;

            try
            {
                s = File.Open(newPath, FileMode.Create);
                BinaryFormatter b = new BinaryFormatter();

                //serialise to the freshly reated file.
                b.Serialize(s, groupDB);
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

      

        /// <summary>
        /// The purpose of this method is to deserialise a file saved on disk.
        /// This method will not always return the right result since the
        /// file being read cna be blocked by "the other process".
        /// </summary>
        /// <param name="clusterName"></param>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public static GroupDB deSerialiseGroupDB(string clusterName, string groupName)
        {
            if (!Directory.Exists(activeDir))
            {
                Directory.CreateDirectory(activeDir);
            }

            newPath = Path.Combine(activeDir, clusterName);
            _clusterName = clusterName;
            newFileName = groupName;
            string filePath = Path.Combine(newPath, newFileName);
            GroupDB p = null;

            bool success = false;
            int counter = 0;
            // Reading is retried up to 100 times because the file can be held by another process.
            // FileShare.None also keeps others out while it is read. Any exception, including a
            // missing file or unreadable data, counts only as a failed attempt, and if every
            // attempt fails p stays null.
            while (!success && counter < 100)
            {
                Stream s = null;
                try
                {
                    counter++;
                    s = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.None);
                    BinaryFormatter b = new BinaryFormatter();
                    p = (GroupDB)b.Deserialize(s);
                    success = true;
                }
                catch { }
                finally
                {
                    if (s != null)
                    {
                        s.Dispose();
                        GC.Collect();
                        s.Close();
                    }
                }
            }

            if (counter > 100)
                throw new Exception("Unable to deserialise file!");

            return p;
        }


        /// <summary>
        /// A missing cluster folder or group file is ignored and nothing is deleted.
        /// </summary>
        public static void deleteGroupDB(string groupName, string clusterName)
        {
            string dirPath = Path.Combine(activeDir, clusterName);
            if (Directory.Exists(dirPath))
            {
                string filePath = Path.Combine(dirPath, groupName);

                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
        }


        /// <summary>
        /// This method lists all the available groups in the database.
        /// </summary>
        /// <returns>
        /// A list of strings depicting the names of the loaded groups in the database.
        /// </returns>
        public static List<string> getGroupsList(string clusterName)
        {
            // Unlike the save and load methods, this does not create folders. A missing cluster
            // folder gives an empty list.
            newPath = Path.Combine(activeDir, clusterName);
            string[] files = null;
            if (Directory.Exists(newPath))
            {
                files = Directory.GetFiles(newPath);
            }

            List<string> groups = new List<string>();

            if (files != null)
            {
                foreach (string file in files)
                {

                    // The group name is the last segment of the path, which is
                    // the file name, so "..\..\Database\GroupDB\c1\g1" gives "g1".
                    string groupName = System.IO.Path.GetFileName(file);
                    groups.Add(groupName);
                }
            }
            return groups;

        }


        /// <summary>
        /// Count the total number of groups available
        /// in the database.
        /// </summary>
        /// <returns></returns>
        public static int totalGroups()
        {
            newPath = Path.Combine(activeDir, _clusterName);
            string[] files = null;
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
