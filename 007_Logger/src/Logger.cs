/*
 * Writes, appends, reads and deletes text files line by line, and builds a timestamped error log
 * on top of the append routine. CLog keeps the log path in a static field set by its constructor,
 * so a CLog must be constructed before AddToErrorLog can write anything. The instance methods
 * report failures to that log, while appendToFile, which the log uses, only returns false.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Common;

namespace Logger
{
   public class CFileOperate
   {
      public string dataFileName;

      public CFileOperate() { }
    
      public static bool IsFileExists(ref string dataFileName)
      {
            bool bRetVal = false;

         try
         {
               bRetVal = File.Exists(dataFileName);
         }
         catch
         {
               bRetVal = false;
         }

         return bRetVal;
      }


      public  bool writeToFile(string dataFileName,string[] dataToWrite) {
         bool bRetVal = false;
         int iIndex = -1;
         try
         {
               StreamWriter writeDataFile = null;
               // Opening without the append flag truncates an existing file, so the array replaces
               // the file's whole contents.
               writeDataFile = new StreamWriter(dataFileName);
               for (iIndex = 0; iIndex < dataToWrite.Length; iIndex++)
               {
                  if (dataToWrite[iIndex] != string.Empty )
                  {
                     writeDataFile.WriteLine(dataToWrite[iIndex]);
                  }
               }

               writeDataFile.Close();
               bRetVal = true;
         }
         catch (Exception ex)
         {
               CLog.AddToErrorLog(ex.Message, "CFileOperate.writeToFile");
               bRetVal = false;
         }

         return bRetVal;
      }

      public static bool appendToFile(ref string dataFileName,string[] dataToWrite)
      {
         bool bRetVal = false;
         int iIndex = -1;
         try
         {
            StreamWriter writeDataFile=null;

            if (IsFileExists(ref dataFileName) == true)
            {
               writeDataFile = new StreamWriter(dataFileName, true);
            }
            else
            {
               writeDataFile = new StreamWriter(dataFileName);
            }

            for (iIndex = 0; iIndex < dataToWrite.Length; iIndex++)
            {
               // Null and empty elements are both skipped, so callers may pass a partly filled
               // array.
               if (dataToWrite[iIndex] != string.Empty && dataToWrite[iIndex]!=null)
               {
                  writeDataFile.WriteLine(dataToWrite[iIndex]);
               }
            }

            writeDataFile.Close();
            bRetVal = true;
         }
         catch
         {
               // Failures are not logged here, because AddToErrorLog writes through this method
               // and logging would call back into it.
               bRetVal = false;
         }

         return bRetVal;
      }

      public bool readFromFile(string dataFileName, out string[] dataRead) {
         bool bRetVal = false;

         StreamReader readDataFile = null;
         dataRead = null;

         try
         {
               readDataFile = new StreamReader(dataFileName);
               //the replace code added for the flot to avoid -1 at the end this will seperate the contents using </r> or </n> i.e. ASCII 13
               string sData = readDataFile.ReadToEnd().Replace("\n", ""); //because with this flot will get -1 at the end of the string.
               readDataFile.Close();
               // Keys.Enter converts to a carriage return, so after newlines are removed
               // "a\r\nb\r\n" becomes "a\rb\r" and splits into "a", "b" and a trailing empty
               // entry.
               dataRead = sData.Split(System.Convert.ToChar(Keys.Enter));
               bRetVal = true;
         }
         catch (Exception ex)
         {
               CLog.AddToErrorLog(ex.Message, "CFileOperate.readFromFile");
               bRetVal = false;
         }
         return bRetVal;
      }

      public bool deleteFile(string dataFileName)
      {
         bool bRetVal = false;
         try
         {
            // File.Delete does not throw for an absent file, so a missing file still returns true.
            File.Delete(dataFileName);
            bRetVal = true;
         }
         catch (Exception ex)
         {
               CLog.AddToErrorLog(ex.Message, "CFileOperate.deleteFile");
               bRetVal = false;
         }

         return bRetVal;
      }
   }

   public class CLog : CFileOperate
   {
      /// <summary>
      /// Shared by every CLog, so each new instance replaces the path used by all logging.
      /// </summary>
      public static string FileName;

        public CLog(string dataFileName)
        {
          FileName = dataFileName;
        }

       public static void AddToErrorLog(string errMessage, string errModuleName)
        {
            try
            {
                if (Global.logEnableSts == 1)
                {
                    // Only the first slot is filled, and appendToFile skips the nine null entries.
                    string[] dataToWrite = new string[10];
                    dataToWrite[0] = DateTime.Now + " " + errModuleName + " " + errMessage;
                    // If no CLog was constructed, FileName is null, the writer cannot open and the
                    // message is dropped.
                    appendToFile(ref FileName, dataToWrite);
                }
            }
            catch { }
        }
   }
}
