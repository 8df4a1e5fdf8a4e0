using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.Text.RegularExpressions;


namespace PMisuseAn.io
{
    // Serialises the interaction history of source agents
    class HistorySerialisationEngine
    {
        /// <summary>
        /// A relative path resolves against the process's current directory, not the executable's
        /// folder.
        /// </summary>
        private static string activeDir = @"..\..\interactionHistory";
        private static string newPath = "";
        private static string newFileName = "";
        /// <summary>
        /// Shared static state. serialise and deSerialiseInteractionHistory set _sourceAgentName,
        /// and the parameterless getInteractionList, getStackedInteractionList and
        /// totalInteractions read it, so they report on whichever agent was used last.
        /// </summary>
        private static string _sourceAgentName = "";

        /// <summary>
        /// Each HistoryItem gets its own file, named interactionSeqNo, in the agent's folder. The
        /// name must be a decimal integer within Int16 range, because retrieveInteractionSeqNos
        /// parses every file name that way.
        /// </summary>
        public static void serialise(string interactionSeqNo, string sourceAgentName, HistoryItem hi)
        {
            if (!Directory.Exists(activeDir))
            {
                Directory.CreateDirectory(activeDir);
            }

            // make the directory that this source agent's interactions will reside in
            newPath = Path.Combine(activeDir, sourceAgentName);
            _sourceAgentName = sourceAgentName;
            if (!Directory.Exists(newPath))
            {
                Directory.CreateDirectory(newPath);
            }

            newFileName = interactionSeqNo;
            // combine the new file name with the path
            newPath = Path.Combine(newPath, newFileName);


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

            Stream ms = null;
            try
            {
                // FileMode.Create truncates an existing file, so saving the same sequence number
                // again replaces the earlier item.
                ms = File.Open(newPath, FileMode.Create);
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, hi);
            }
            finally
            {
                if (ms != null)
                {
                    ms.Dispose();
                    ms.Close();
                }
            }
    
            
        }

        // interaction sequence number is the key
        public static HistoryItem deSerialiseInteractionHistory(int interactionSeqNo, string sourceAgentName)
        {

            if (!Directory.Exists(activeDir))
            {
                Directory.CreateDirectory(activeDir);
            }

            // make the directory that this source agent's interactions will reside in
            newPath = Path.Combine(activeDir, sourceAgentName);
            _sourceAgentName = sourceAgentName;

            newFileName = "" + interactionSeqNo;
            // combine the new file name with the path
            string filePath = Path.Combine(newPath, newFileName);

           
            // hi stays null until a deserialisation succeeds.
            HistoryItem hi = null;
            bool finished = false;
            Int16 attempts = 0;
            // Makes up to 100 attempts with no delay between them. Any exception, including a
            // missing file, just leads to the next attempt.
            while (!finished && attempts < 100)
            {
                Stream ms = null;
                try
                {
                    attempts++;
                    // FileShare.None makes the open fail while another handle has the file open,
                    // and the loop retries past that.
                    ms = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.None);
                    BinaryFormatter bf = new BinaryFormatter();
                    hi = (HistoryItem)bf.Deserialize(ms);
                    finished = true;
     
                }
                catch
                {
                    // will try 100 times
                }
                finally
                {
                    if (ms != null)
                    {
                        ms.Dispose();
                        GC.Collect();
                        ms.Close();
                    }
                }
            }

            if (attempts > 100)
                throw new Exception("Unable to deserialise file!");

            return hi;

        }

        /// <summary>
        /// Returns full file paths, or null (not an empty array) when the agent's folder does not
        /// exist.
        /// </summary>
        public static String[] getInteractionList()
        {
            // make the directory that this source agent's interactions will reside in
            newPath = Path.Combine(activeDir, _sourceAgentName);

            String[] fileArray = null;
            // retrieve all of the file created for a source agent i.e. all of the agent's 'interactions'.
            if (Directory.Exists(newPath))
            {
                fileArray = Directory.GetFiles(newPath);          
            }
            return fileArray;
        }

        /// <summary>
        /// Sequence numbers are sorted ascending before being pushed, so the stack yields the
        /// highest first. For example, files 3, 1, 2 pop as 3, 2, 1. A missing folder gives an
        /// empty stack.
        /// </summary>
        public static Stack<int> getStackedInteractionList(string sourceAgentName)
        {
            // make the directory that this source agent's interactions will reside in
            newPath = Path.Combine(activeDir, sourceAgentName);

            String[] fileArray = null;
            // retrieve all of the file created for a source agent i.e. all of the agent's 'interactions'.
            if (Directory.Exists(newPath))
            {
                fileArray = Directory.GetFiles(newPath);
            }

            Stack<int> intStack = new Stack<int>();
            if (fileArray != null)
            {
                int[] sequenceNos = retrieveInteractionSeqNos(fileArray);
                foreach (int seqNo in sequenceNos)
                {
                    intStack.Push(seqNo);
                }
            }
            
            return intStack;
        }

        /// <summary>
        /// Same as the overload above, but for the agent held in _sourceAgentName.
        /// </summary>
        public static Stack<int> getStackedInteractionList()
        {
            // make the directory that this source agent's interactions will reside in
            newPath = Path.Combine(activeDir, _sourceAgentName);

            String[] fileArray = null;
            // retrieve all of the file created for a source agent i.e. all of the agent's 'interactions'.
            if (Directory.Exists(newPath))
            {
                fileArray = Directory.GetFiles(newPath);
            }

            Stack<int> intStack = new Stack<int>();
            if (fileArray != null)
            {
                int[] sequenceNos = retrieveInteractionSeqNos(fileArray);
                foreach (int seqNo in sequenceNos)
                {
                    intStack.Push(seqNo);
                }
            }

            return intStack;
        }

       

        /// <summary>
        /// The file name is taken as the number, so
        /// "..\..\interactionHistory\agentA\12" gives 12. A name that is not an integer from -32768
        /// to 32767 throws FormatException or OverflowException.
        /// </summary>
        public static int[] retrieveInteractionSeqNos(String[] interactionNames)
        {
            int[] counts = new int[interactionNames.Count<String>()];
            int index = 0;
            foreach (String interaction in interactionNames)
            {
                String seq = System.IO.Path.GetFileName(interaction);
                Int16 seqNo = Int16.Parse(seq);
                counts[index] = seqNo;
                index++;
                
            }

            // sort by the counts
            Array.Sort(counts);

            
            return counts;
        }

        // returns a count of the total number of interactions for the given source agent
        public static int totalInteractions()
        {
            // make the directory that this source agent's interactions will reside in
            newPath = Path.Combine(activeDir, _sourceAgentName);

            // Counts every file in the folder, whether or not its name parses as a sequence
            // number. Returns 0 when the folder is absent.
            String[] fileArray = null;
            // retrieve all of the file created for a source agent i.e. all of the agent's 'interactions'.
            if (Directory.Exists(newPath))
            {
                fileArray = Directory.GetFiles(newPath);
                return fileArray.Count<String>();
            }
            else
                return 0;

        }

    }
}
