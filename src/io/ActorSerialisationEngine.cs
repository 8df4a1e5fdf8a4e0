/*
 * Stores and loads ActorDB objects as binary files, one file per actor named after the actor,
 * inside a folder per cluster under a relative ActorDB root. serialise and deSerialiseActorDB
 * create the root when it is missing and record the cluster in shared static fields. totalActors
 * counts files in whichever cluster was last recorded, so one of those two calls must come first.
 * getActorsList turns file names back into actor names, and deleteActorDB removes one actor's
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;
using System.Text.RegularExpressions;

namespace PMisuseAn.io
{
    public class ActorSerialisationEngine
    {
        /// <summary>
        /// Relative to the process working directory, so the real location depends on where the
        /// program is started from.
        /// </summary>
        static string activeDir = "..\\..\\Database\\ActorDB"; 
        static string newPath = "";
        static string newFileName = "";
        /// <summary>
        /// Set only by serialise and deSerialiseActorDB and read only by totalActors.
        /// </summary>
        static string _clusterName = "";

        public static void serialise(string actorName, string clusterName,ActorDB actorDB)
        {
            if (!Directory.Exists(activeDir))
            {
                Directory.CreateDirectory(activeDir);
            }

            // Builds the cluster folder path, e.g. the root plus "c1"; the actor name is appended
            // to it further down.
            newPath = Path.Combine(activeDir, clusterName);
            _clusterName = clusterName;

            if (!Directory.Exists(newPath))
            {
                Directory.CreateDirectory(newPath);
            }

            newFileName =  actorName;
            newPath = Path.Combine(newPath, newFileName);
            
            if (!File.Exists(newPath))
            {
                using (FileStream fs = File.Create(newPath))
                {
                    GC.Collect();
                    fs.Close();
                }

            }
            Stream stream = null;
            try
            {
                // FileMode.Create truncates an existing file, so the previous contents are
                // replaced as a whole.
                stream = File.Open(newPath, FileMode.Create);
                var bformatter = new BinaryFormatter();
                bformatter.Serialize(stream, actorDB);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        public static ActorDB deSerialiseActorDB(string clusterName,string actorName)
        {
            if (!Directory.Exists(activeDir))
            {
                Directory.CreateDirectory(activeDir);
            }

            newPath = Path.Combine(activeDir, clusterName);
            _clusterName = clusterName;

            newFileName =  actorName;
            
            string filename = Path.Combine(newPath, newFileName);
            ActorDB actorDB = null;

            bool complete = false;
            int iteration = 0;
            
            // Tries up to 100 times and swallows any exception from opening or reading, e.g. while
            // another handle holds the file, since FileShare.None refuses to share it. If every
            // attempt fails, actorDB stays null and null is returned.
            while (!complete && iteration < 100)
            {
                Stream stream= null;
                try
                {
                    iteration++;

                    stream = File.Open(filename, FileMode.Open,FileAccess.Read, FileShare.None);

                    var bFormatter = new BinaryFormatter();
                    actorDB = (ActorDB)bFormatter.Deserialize(stream);
                    complete = true;
                }
                
                catch { }
                
                finally
                {
                    if (stream != null)
                        {
                            stream.Close();
                            GC.Collect();
                            stream.Close();
                        }
                }
            }
            
            if (iteration > 100)
                throw new Exception("Unable to deserialise file!");
            
            return actorDB;


        }

        public static void deleteActorDB(string actorName, string clusterName)
        {
            // This local shadows the static field, so deleting leaves the shared path untouched; a
            // missing folder or file is silently ignored.
            string newPath = Path.Combine(activeDir, clusterName);
            if (Directory.Exists(newPath))
            {
                string filename = Path.Combine(newPath, actorName);

                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
            }
        }

        public static List<string> getActorsList(string clusterName)
        {
            // Updates newPath but not _clusterName, so listing does not change which cluster
            // totalActors counts.
            newPath = Path.Combine(activeDir, clusterName);
            String[] fileArray = null ; 
                if (Directory.Exists(newPath))
                    fileArray = Directory.GetFiles(newPath);


                List<string> fileNames = new List<string>();

                // A missing cluster folder yields an empty list rather than null.
                if (fileArray != null)
                {
                    foreach (string file in fileArray)
                    {
                        // Takes the file name, e.g.
                        // "..\..\Database\ActorDB\c1\bob" gives "bob".
                        string head = System.IO.Path.GetFileName(file); // file name

                        fileNames.Add(head);

                    }
                }
                return fileNames;
        }
        public static int totalActors()
        {
            newPath = Path.Combine(activeDir, _clusterName);
            String[] fileArray = null;
            if (Directory.Exists(newPath))
            {
                fileArray = Directory.GetFiles(newPath);

                // Counts every file in the folder, including files that serialise did not write.
                return fileArray.Count();

            }
            // Returned when the cluster folder does not exist.
            return 0;

        }



    }
}
