/*
 * Persists each GroupAgentDB as a binary file named after the agent, in a per-cluster folder under
 * a relative base directory. The class can also read, delete, list and count those files. All
 * methods share the static fields newPath, newFileName and _clusterName. serialise and
 * deSerialiseGroupAgentDB set _clusterName, and totalAgents counts files for whichever cluster
 * those methods last used. Note that serialise takes (agentName, clusterName) while
 * deSerialiseGroupAgentDB takes (clusterName, agentName).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Runtime.Serialization.Formatters.Binary;

namespace PMisuseAn.io
{
    public class GroupAgentSerialisationAgent
    {
        /// <summary>
        /// The relative path is resolved against the process's current working directory.
        /// </summary>
        static string activeDir = @"..\..\Database\GroupAgentDB";
        static string newPath = "";
        static string newFileName = "";
        /// <summary>
        /// Until serialise or deSerialiseGroupAgentDB runs, this is empty, so totalAgents combines
        /// to the base folder itself.
        /// </summary>
        static string _clusterName = "";

        public static void serialise(string agentName, string clusterName, GroupAgentDB groupAgentDB)
        {
            //***Checking for existance of the main directory
            if (!Directory.Exists(activeDir))
            {
                Directory.CreateDirectory(activeDir);
            }
            //***Checking for existence of the cluster
            newPath = System.IO.Path.Combine(activeDir, clusterName);
            _clusterName = clusterName;        
            if (!Directory.Exists(newPath))
            {
                Directory.CreateDirectory(newPath);
            }

            newFileName = agentName;
            // The agent name is used directly as the file name, with no extension added.
            newPath = System.IO.Path.Combine(newPath, newFileName);


            //***Checking for existence of the file for the agent
            if (!File.Exists(newPath))
            {
                // This creates an empty file when none exists; the open below with FileMode.Create
                // truncates or creates the file either way.
                using (FileStream fs = File.Create(newPath))
                {
                    fs.Dispose();
                    GC.Collect();
                    fs.Close();
                }
            }

            //***Serialising initialised database
            using (Stream stream = File.Open(newPath, FileMode.Create))
            {
                var formatter = new BinaryFormatter();
                // The whole object graph is written, so every type reachable from groupAgentDB
                // must be serializable.
                formatter.Serialize(stream, groupAgentDB);
            }
        }

        public static GroupAgentDB deSerialiseGroupAgentDB(string clusterName, string agentName)
        {
            //***Checking for existance of the main directory
            if (!Directory.Exists(activeDir))
            {
                Directory.CreateDirectory(activeDir);
            }
            //***Checking for existence of the cluster
            newPath = System.IO.Path.Combine(activeDir, clusterName);
            _clusterName = clusterName;
            newFileName = agentName;
            string temp = System.IO.Path.Combine(newPath, newFileName);

            GroupAgentDB domainDB = null;

           
            bool end = false;
            int count = 0;

            // The read is tried up to 100 times in a row with no pause; any exception, such as a
            // missing file, a lock or bad data, just starts the next attempt.
            while (!end && count < 100)
            {
                Stream stream = null;
                try
                {
                    count = count + 1;
                    // FileShare.None makes the open fail while any other handle on the file is
                    // open, which the retry loop absorbs.
                    stream = File.Open(temp, FileMode.Open, FileAccess.Read, FileShare.None);
                    var formatter = new BinaryFormatter();
                    domainDB = (GroupAgentDB)formatter.Deserialize(stream);
                    end = true;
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
            // end is still false only if all 100 attempts failed.
            if(!end)
                throw new Exception("Unable to deserialise file!");
            return domainDB;
        }

        /// <summary>
        /// A missing cluster folder or agent file is ignored without error.
        /// </summary>
        public static void deleteGroupAgentDB(string agentName, string clusterName)
        {
           
            string temp = System.IO.Path.Combine(activeDir, clusterName);

            if (Directory.Exists(temp))
            {
                string temp1 = System.IO.Path.Combine(temp, agentName);

                if (File.Exists(temp1))
                {
                    File.Delete(temp1);
                }
            }
          
        }

        /// <summary>
        /// Returns bare file names, the files' names, which are the agent names.
        /// The list is empty when the cluster folder does not exist.
        /// </summary>
        public static List<string> getGroupAgentsList(string clusterName)
        {
           
            // This also overwrites the shared newPath field.
            newPath = System.IO.Path.Combine(activeDir, clusterName);
            string[] resources = null;
            if (Directory.Exists(newPath))
            {
                resources = Directory.GetFiles(newPath);
            }

            List<string> temp = new List<string>();
            if (resources != null)
            {
                foreach (string res in resources)
                {
                    // GetFileName keeps only the last path part, so the returned names match the
                    // agentName values passed to serialise.
                    string name = System.IO.Path.GetFileName(res);
                    temp.Add(name);
                }
            }

            return temp;
        }

        /// <summary>
        /// The count covers only the cluster last set in _clusterName, not a cluster chosen by the
        /// caller.
        /// </summary>
        public static int totalAgents()
        {
            newPath = System.IO.Path.Combine(activeDir, _clusterName); 
            string[]resources=null;
            if (Directory.Exists(newPath))
            {
                resources = Directory.GetFiles(newPath);

                return resources.Count();
            }
            else
                return 0;
        }

    }


}
