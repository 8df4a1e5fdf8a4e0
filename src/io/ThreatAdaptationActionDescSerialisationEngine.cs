/*
 * Stores and loads binary-serialised ThreatAdaptationActionDescDB objects as files under an
 * adaptationHistory folder, with one subfolder per subject agent and one file per sequence number.
 * The static fields are shared by every call: serialise and deSerialiseAdaptationHistory record
 * the agent name in _sourceAgentName, and the parameterless listing and counting methods read that
 * folder afterwards, so they act on whichever agent was used last. Before any such call the name
 * is empty and those methods look at the adaptationHistory folder itself. Sequence numbers come
 * back from the file names through retrieveAdaptationeqNos, which parses and sorts them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;

namespace PMisuseAn.io
{
    class ThreatAdaptationActionDescSerialisationEngine
    {
        /// <summary>
        /// A relative path, resolved against the process's current working directory rather than
        /// the program's location.
        /// </summary>
        private static String activeDir = @"..\..\adaptationHistory";
        private static String newPath = "";
        private static String newFileName = "";
        private static String _sourceAgentName = "";

        public static void serialise(string mitigationSeqNo, String subjectAgentName, ThreatAdaptationActionDescDB taaDB)
        {
            if (!Directory.Exists(activeDir))
            {
                Directory.CreateDirectory(activeDir);
            }
            // Records the agent so the later calls without an agent argument work on this agent's
            // folder.
            newPath = Path.Combine(activeDir, subjectAgentName);
            _sourceAgentName = subjectAgentName;
            if (!Directory.Exists(newPath))
            {
                Directory.CreateDirectory(newPath);
            }

            // The sequence text is used as given, so "7" and "07" become different files.
            newFileName = mitigationSeqNo;
            newPath = Path.Combine(newPath, newFileName); // the sequence number is the file name

            if (!File.Exists(newPath))
            {
                FileStream fs = null;
                try
                {
                    fs = File.Create(newPath);
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Dispose();
                        System.GC.Collect();
                        fs.Close();
                    }
                }
            }

            Stream stream = null;
            try
            {
                // FileMode.Create truncates an existing file, so serialising the same sequence
                // number again replaces the earlier object.
                stream = File.Open(newPath, FileMode.Create);
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(stream, taaDB);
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

        public static ThreatAdaptationActionDescDB deSerialiseAdaptationHistory(int mitigationSeqNo, String subjectAgentName)
        {
            if (!Directory.Exists(activeDir))
            {
                Directory.CreateDirectory(activeDir);
            }
            newPath = Path.Combine(activeDir, subjectAgentName);
            _sourceAgentName = subjectAgentName;

            // The int becomes plain decimal text, so deSerialiseAdaptationHistory(7, ...) reads a
            // file written as "7" but not one written as "07".
            newFileName = mitigationSeqNo + "";
            string path = Path.Combine(newPath, newFileName); // the sequence number is the file name

            ThreatAdaptationActionDescDB taaDB = null;
            Boolean stop = false;
            int count = 0;
            // Once all attempts fail, the loop ends with count at exactly 100 and stop still false,
            // so the check after it throws.
            while (!stop && count < 100)
            {
                Stream stream = null;
                try
                {
                    count++;
                    // Any failure here, such as a missing file, a sharing conflict from
                    // FileShare.None or unreadable data, is swallowed and the read is retried at
                    // once with no delay; a missing agent folder is not created by this method.
                    stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None);
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    taaDB = (ThreatAdaptationActionDescDB)binaryFormatter.Deserialize(stream);
                    stop = true;
                }
                catch
                {
                }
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
            if (!stop)
                throw new Exception("Unable to deserialise file!");
            return taaDB;
        }

        public static String[] getAdaptationList()
        {
            // Returns the full paths of every file in the last used agent's folder, or null when
            // that folder does not exist.
            newPath = Path.Combine(activeDir, _sourceAgentName);
            String[] taaNames = null;
            if (Directory.Exists(newPath))
            {
                taaNames = Directory.GetFiles(newPath);
            }
            return taaNames;
        }

        /// <summary>
        /// Numbers are pushed in ascending order, so popping or enumerating yields the highest
        /// first; files 3, 10 and 7 give 10, 7, 3. A missing folder gives an empty stack.
        /// </summary>
        public static Stack<int> getStackedAdaptationList(String sourceAgentName)
        {
            newPath = Path.Combine(activeDir, sourceAgentName);
            String[] taaNames = null;
            if (Directory.Exists(newPath))
            {
                taaNames = Directory.GetFiles(newPath);
            }

            Stack<int> numbersList = new Stack<int>();
            if (taaNames != null)
            {
                int[] numbers = retrieveAdaptationeqNos(taaNames);
                foreach (int n in numbers)
                {
                    numbersList.Push(n);
                }
            }

            return numbersList;
        }

        /// <summary>
        /// Works as the overload above, but on the agent recorded by the last serialise or
        /// deserialise call.
        /// </summary>
        public static Stack<int> getStackedAdaptationList()
        {
            newPath = Path.Combine(activeDir, _sourceAgentName);
            String[] taaNames = null;
            if (Directory.Exists(newPath))
            {
                taaNames = Directory.GetFiles(newPath);
            }

            Stack<int> numbersList = new Stack<int>();
            if (taaNames != null)
            {
                int[] numbers = retrieveAdaptationeqNos(taaNames);
                foreach (int n in numbers)
                {
                    numbersList.Push(n);
                }
            }

            return numbersList;
        }

        /// <summary>
        /// Each file name must be an integer text that short.Parse accepts, so a non-numeric name
        /// throws FormatException and one outside -32768 to 32767 throws OverflowException. Sorting
        /// the parsed values puts 10 after 9, unlike sorting the names as text.
        /// </summary>
        public static int[] retrieveAdaptationeqNos(String[] adaptationNames)
        {
            int[] taaNumbers = new int[adaptationNames.Count()];
            int count = 0;
            foreach (String taa in adaptationNames)
            {
                String name = System.IO.Path.GetFileName(taa);
                int n = short.Parse(name);
                taaNumbers[count] = n;
                count++;
            }
            Array.Sort(taaNumbers);
            return taaNumbers;
        }

        /// <summary>
        /// Counts every file in the last used agent's folder, whatever its name, and returns 0 when
        /// the folder does not exist.
        /// </summary>
        public static int totalAdaptations()
        {
            newPath = Path.Combine(activeDir, _sourceAgentName);
            String[] taaNames = null;
            if (Directory.Exists(newPath))
            {
                taaNames = Directory.GetFiles(newPath);
                return taaNames.Count();
            }
            return 0;
        }
    }
}
