/*
 * Reads and writes the local SQLite store behind the sync work. It covers the QueueStatus row with
 * ID 1, Configuration rows (one per user and folder), FilesIni rows that track each local file's
 * sync state, Schedule rows, and accountsTokens rows that tie a configuration to cloud tokens.
 * Most methods build one SQL string with string.Format, passing text values through Escape. Each
 * then opens a fresh SQLConnection in a using block and runs ExecuteReader or ExecuteNonQuery, so
 * no connection or state is shared and the methods need no call order. Errors are caught inside
 * each method, mostly logged through log.Instance.Warning, and turned into a fallback result
 * instead of being rethrown.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Data.SQLite;
using System.IO;
using JalbeNix.Common;

namespace sqlLite
{
    /// <summary>
    /// Holds no fields, so an instance carries no state between calls and the same one can serve
    /// any number of queries.
    /// </summary>
    public class gestorDB
    {
        /// <summary>
        /// Overwrites Status and Message on the row with ID 1. If that row is missing, the UPDATE
        /// matches nothing and no error is raised. Status is placed in the SQL without quotes,
        /// while Message is quoted and escaped.
        /// </summary>
        public void UpdateQueueStatus(QueueStatus queueStatus)
        {
            try
            {
                //We suppose that we will always have one queue status object in database and it will have ID equal to 1

                                
                string stm = string.Format("UPDATE QueueStatus SET Status = {0}, Message = '{1}' WHERE ID = 1;", queueStatus.Status, Escape(queueStatus.Message));
                using (SQLConnection sq = new SQLConnection())
                {
                    sq.ExecuteNonQuery(stm); 
                }
            }
            catch (Exception ex)
            {
                // The failure is only logged, so a caller gets no sign that the status was not
                // saved.
                log.Instance.Warning("UpdateQueueStatus: ", ex.Message);
            }
        }

        /// <summary>
        /// Reads only the first row with ID 1. Column 0 must be readable as an integer and column 1
        /// as a string. Otherwise GetInt32 or GetString throws, the catch logs it and control falls
        /// through to the fallback status below, so this method never returns null.
        /// </summary>
        public QueueStatus GetQueueStatus()
        {
            string stm = "select Status, Message from QueueStatus where ID = 1";


            try
            {
                using (SQLConnection sql_con = new SQLConnection())
                {
                    SQLiteDataReader reader = sql_con.ExecuteReader(stm);
                    if (reader.Read())
                    {
                        int status = reader.GetInt32(0);
                        string message = reader.GetString(1);
                        return new QueueStatus(status, message);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Instance.Warning("FileExits:", ex.Message);
            }

            //If not exist in database a queuestatus object with ID = 1 something was wrong
            //Service stopped or any other reason
            return new QueueStatus(1, "Service not working");
        
        }

        /// <summary>
        /// Looks up the configuration whose UserC equals emailId. Positions 1 to 8 are read as
        /// Path, User, UploadDate, Schedule, Plan, TypeOfSync, IdElement and password, so select *
        /// depends on the table keeping that column order. If several rows match, the loop
        /// overwrites the same object each time and the last row read wins.
        /// </summary>
        public ConfigurationClass getConfiguration(string emailId)
        {
            ConfigurationClass config = null;
            try
            {
                string stm = string.Format("select * from Configuration where UserC='{0}'", Escape(emailId));

                // Created before the query runs, so a missing row or a failed query still returns
                // an empty ConfigurationClass whose ID keeps its default. Only an exception thrown
                // before this line leaves config null.
                config = new ConfigurationClass();
                using (SQLConnection sql_con = new SQLConnection())
                {
                    SQLiteDataReader reader = sql_con.ExecuteReader(stm);
                    while (reader.Read())
                    {
                        // ID is read by column name and converted through its string form, while
                        // every other field is read by position.
                        config.ID = Convert.ToInt32(reader["ID"].ToString());
                        config.Path = reader.GetString(1);
                        config.User = reader.GetString(2);
                        config.UploadDate = reader.GetString(3);
                        config.Schedule = reader.GetString(4);
                        config.Plan = reader.GetString(5);
                        config.TypeOfSync = reader.GetInt32(6);
                        config.IdElement = reader.GetInt32(7);
                        config.password = reader.GetString(8);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Instance.Warning("readConfiguration: ", ex.Message);
                return config;
            }
            return config;
        }

        /// <summary>
        /// Same mapping as the email overload, but keyed on ID, and the integer is written inside
        /// quotes in the WHERE clause. When no row has this ID, an empty ConfigurationClass comes
        /// back, not null.
        /// </summary>
        public ConfigurationClass getConfiguration(int id)
        {
            ConfigurationClass config = null;
            try
            {
                string stm = string.Format("select * from Configuration where ID='{0}'", id);

                config = new ConfigurationClass();
                using (SQLConnection sql_con = new SQLConnection())
                {
                    SQLiteDataReader reader = sql_con.ExecuteReader(stm);
                    while (reader.Read())
                    {
                        config.ID = reader.GetInt32(0);
                        config.Path = reader.GetString(1);
                        config.User = reader.GetString(2);
                        config.UploadDate = reader.GetString(3);
                        config.Schedule = reader.GetString(4);
                        config.Plan = reader.GetString(5);
                        config.TypeOfSync = reader.GetInt32(6);
                        config.IdElement = reader.GetInt32(7);
                        config.password = reader.GetString(8);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Instance.Warning("readConfiguration: ", ex.Message);
                return config;
            }
            return config;
        }

        /// <summary>
        /// Inserts a mostly blank configuration for a user: PathC, UploadDateC, ScheduleConfig and
        /// Plan are empty strings and TypeOfSync is '0'. Returns whatever ExecuteNonQuery reports,
        /// or -1 when an exception is caught, so callers can tell a thrown failure apart from a
        /// completed call. A row created here has an empty PathC, which existConfiguration treats
        /// as a match for the user.
        /// </summary>
        public int createConfiguration(string user, string password, int idElement)
        {   
            int res = -1;
            try
            {
                string stm = string.Format("INSERT INTO Configuration (PathC, UserC, UploadDateC,ScheduleConfig,Plan,TypeOfSync,IdElement,Password) VALUES ('','{0}','','','','0','{1}','{2}');", Escape(user), idElement, Escape(password));

                using (SQLConnection sql_con = new SQLConnection())
                {
                    res = sql_con.ExecuteNonQuery(stm);
                    
                }
                return res;
            }
            catch (Exception ex)
            {
                log.Instance.Warning("createConfiguration: ", ex.Message);
                return res;
            }
        }       

        /// <summary>
        /// True when the query returns at least one FilesIni row with exactly this FullPath. False
        /// both when nothing matches and when the query throws, so the two cases look the same to
        /// the caller.
        /// </summary>
        public bool FileExits(string fullPath)
        {
            try
            {
                string stm = string.Format("select StateF from FilesIni where FullPath ='{0}'", Escape(fullPath));
                using (SQLConnection sql_con = new SQLConnection())
                {
                    SQLiteDataReader reader = sql_con.ExecuteReader(stm);
                    return reader.Read();
                }
            }
            catch (Exception ex)
            {
                log.Instance.Warning("FileExits:", ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Counts a file as up to date only when its row has LastSync equal, as text, to
        /// lastWrite.ToString(). That default DateTime format follows the current culture, so the
        /// stored LastSync text must match that formatting character for character. False on any
        /// error.
        /// </summary>
        public bool IsUpToDate(String fullPath, DateTime lastWrite)
        { 
            try
            {
                string stm = string.Format("select StateF from FilesIni where FullPath ='{0}' and LastSync = '{1}'", Escape(fullPath), Escape(lastWrite.ToString()));
                using (SQLConnection sql_con = new SQLConnection())
                {
                    SQLiteDataReader reader = sql_con.ExecuteReader(stm);
                    return reader.Read();
                }
            }
            catch (Exception ex)
            {
                log.Instance.Warning("IsUpToDate", ex.Message);
            }
            return false;
             
        }

        /// <summary>
        /// Picks one FilesIni row of the configuration whose StateF equals FileStatus.Uploading,
        /// taking the first row after sorting lastModified descending. Returns null when no row is
        /// in that state or when the query fails.
        /// </summary>
        public FileClass NextPendingFile(int idConfiguration)
        {
            FileClass file = null;

            try
            {
                // The enum is cast to int so the SQL compares StateF against its numeric value,
                // not its name.
                string stm = string.Format("select * from FilesIni where idConfiguration = {0} and StateF={1} order by lastModified desc", idConfiguration, (int)FileStatus.Uploading);

                using (SQLConnection sql_con = new SQLConnection())
                {
                    SQLiteDataReader reader = sql_con.ExecuteReader(stm);
                    if (reader.Read())
                    {
                        file = new FileClass();
                        // Columns 0 to 11 are read as idFile, FileName, SizeF, PathF, Owner,
                        // Extension, StateF, LastSync, InitialDate, idConfiguration, FullPath and
                        // lastModified. FullPath at 10 and lastModified at 11 follow the table's
                        // column order, not the order in createFile's column list.
                        file.idFile = reader.GetInt32(0);
                        file.FileName = reader.GetString(1);
                        // SizeF is read as a double and cast to long, which drops the fraction, so
                        // a stored 1234.9 becomes 1234.
                        file.Size = (long)reader.GetDouble(2);
                        file.Path = reader.GetString(3);
                        file.Owner = reader.GetString(4);
                        file.Extension = reader.GetString(5);
                        file.State = reader.GetInt32(6);
                        file.LastSync = reader.GetString(7);
                        file.initiateDate = reader.GetString(8);
                        file.idConfig = reader.GetInt32(9);
                        file.FullPath = reader.GetString(10);
                        file.LastModified = reader.GetString(11);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged here, not the message.
                log.Instance.Warning("NextPendingFile", ex.StackTrace);
            }

            return file;
        }



       
       /// <summary>
       /// This method is used to Get all cloud that are configured in te system 
       /// by default it will not return check the default client
       /// </summary>
       /// <returns></returns>
        public List<ConfigurationClass> ReadConfigurations(){
            // Fills only the first seven fields of each configuration, so IdElement and password
            // stay at their defaults in the returned objects. Rows whose UserC equals
            // Constants.DefaultUserName are left out. If one row fails to read, the exception ends
            // the loop and the configurations read before it are still returned.
            List<ConfigurationClass> configs = new List<ConfigurationClass>();
            try
            {
                string stm = string.Format("select * from Configuration where UserC <> '{0}' ", Escape(Constants.DefaultUserName));
               
                using (SQLConnection sql_con = new SQLConnection())
                {
                    SQLiteDataReader reader = sql_con.ExecuteReader(stm);
                    while (reader.Read())
                    {
                        ConfigurationClass config = new ConfigurationClass();
                        config.ID = reader.GetInt32(0);
                        config.Path = reader.GetString(1);
                        config.User = reader.GetString(2);
                        config.UploadDate = reader.GetString(3);
                        config.Schedule = reader.GetString(4);
                        config.Plan = reader.GetString(5);
                        config.TypeOfSync = reader.GetInt32(6);
                        configs.Add(config);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Instance.Warning("ReadConfigurations",ex.StackTrace);
            }
            
            return configs;
        }

        /// <summary>
        /// With a non-empty emailId it reads that user's configuration. With null or empty it reads
        /// the whole Configuration table. Either way, if the first query has no rows it queries the
        /// row whose UserC is 'installation' instead. Only the first row found is mapped. When
        /// neither query finds a row, an empty ConfigurationClass is returned. configDefault is
        /// returned only from the catch, when a query or column read throws.
        /// </summary>
        public ConfigurationClass readConfiguration(string emailId = null)
        {
            ConfigurationClass config = new ConfigurationClass();
            ConfigurationClass configDefault = new ConfigurationClass();
            // Builds the fallback folder under the user profile: a USERPROFILE of C:\Users\x gives
            // C:\Users\x\UCloud. If the variable is unset, string.Format inserts an empty string
            // and the result is just \UCloud.
            configDefault.Path = string.Format("{0}\\UCloud",System.Environment.GetEnvironmentVariable("USERPROFILE"));
            configDefault.Schedule = "1111100;09:00 PM";
            try
            {
                string stm = "select * from Configuration";
                if (!string.IsNullOrEmpty(emailId))
                {
                    stm = string.Format("{0} where UserC='{1}'", stm, Escape(emailId));
                }
                using (SQLConnection sql_con = new SQLConnection())
                {
                    SQLiteDataReader reader = sql_con.ExecuteReader(stm);
                    string stmDefault = string.Empty;
                    // HasRows is checked before any Read call, so when no fallback is needed the
                    // first row of the original reader is still there for the Read below.
                    if (!reader.HasRows)
                    {
                        stmDefault = "select * from Configuration where UserC='installation'";
                    }
                    if (!string.IsNullOrEmpty(stmDefault))
                    {
                        // The reader variable is pointed at the fallback query's results, and the
                        // mapping below then reads from the 'installation' row.
                        reader = sql_con.ExecuteReader(stmDefault);
                    }
                    // Reads a single row: the first 'installation' row after a fallback, otherwise
                    // the first row of the user, or of the whole table when no emailId was given.
                    if (reader.Read())
                    {
                        config.ID = reader.GetInt32(0);
                        config.Path = reader.GetString(1);
                        config.User = reader.GetString(2);
                        config.UploadDate = reader.GetString(3);
                        config.Schedule = reader.GetString(4);
                        config.Plan = reader.GetString(5);
                        config.TypeOfSync = reader.GetInt32(6);
                        config.IdElement = reader.GetInt32(7);
                        config.password = reader.GetString(8);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Instance.Warning("readConfiguration: ", ex.StackTrace);
                return configDefault;
            }
            return config;
        }

        /// <summary>
        /// Inserts every field except ID. Errors are logged and swallowed, so the caller cannot
        /// tell whether the row was written. TypeOfSync and IdElement are written as quoted values.
        /// </summary>
        public void createConfiguration(ConfigurationClass config)
        {

            try
            {
                string stm = string.Format("INSERT INTO Configuration (PathC, UserC, UploadDateC,ScheduleConfig,Plan,TypeOfSync,IdElement,Password) VALUES ('{0}', '{1}', '{2}','{3}','{4}','{5}', '{6}', '{7}');", Escape(config.Path), Escape(config.User), Escape(config.UploadDate), Escape(config.Schedule), Escape(config.Plan), config.TypeOfSync, config.IdElement, Escape(config.password));

                using (SQLConnection sql_con = new SQLConnection())
                {
                    sql_con.ExecuteNonQuery(stm);

                }

            }

            catch (Exception ex)
            {
                log.Instance.Warning("createConfiguration: ", ex.Message);
            }
        }

        /// <summary>
        /// Rewrites every column of the row whose ID equals config.ID, UserC included, and matches
        /// nothing if no row has that ID.
        /// </summary>
        public void updateConfiguration(ConfigurationClass config)
        {

            try
            {
                // The placeholders are not in argument order: {1} is User, {6} is ID, {7} is
                // IdElement and {8} is password. Check both the SQL and the argument list together
                // when adding or moving a column.
                string stm = string.Format("UPDATE Configuration Set PathC='{0}', UploadDateC='{2}',ScheduleConfig ='{3}',Plan='{4}',TypeOfSync='{5}', UserC='{1}', IdElement='{7}', Password='{8}' where ID='{6}';", Escape(config.Path), Escape(config.User), Escape(config.UploadDate), Escape(config.Schedule), Escape(config.Plan), config.TypeOfSync, config.ID, config.IdElement, Escape(config.password));

                using (SQLConnection sql_con = new SQLConnection())
                {
                    sql_con.ExecuteNonQuery(stm);

                }

            }

            catch (Exception ex)
            {
                log.Instance.Warning("updateConfiguration: ", ex.Message);
            }

        }
        /// <summary>
        /// True only when the first row for this path has StateF equal to FileStatus.Uploaded. Both
        /// sides are compared as strings, so StateF matches whether it was stored as an integer or
        /// as its digits in text. False when no row exists or on error.
        /// </summary>
        public bool IsFileStatusComplete(string fileFullPath)
        {
            
            try
            {
                string stm = string.Format("select StateF from FilesIni where FullPath ='{0}'", Escape(fileFullPath));
                using (SQLConnection sql_con = new SQLConnection()) 
                { 
                    SQLiteDataReader reader = sql_con.ExecuteReader(stm);
                    if (reader.Read())
                    {
                        string status = reader["StateF"].ToString();
                        return status == ((int)FileStatus.Uploaded).ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Instance.Warning("IsFileStatusComplete: ", ex.Message);
            }
            return false;

        }

        /// <summary>
        /// Adds a FilesIni row and does no existence check of its own; FileExits is the lookup for
        /// that path. Size, State and idConfig are formatted inside quotes like the text fields.
        /// </summary>
        public void createFile(FileClass localFile)
        {

            try
            {
                string stm = string.Format("INSERT INTO FilesIni (FileName, SizeF, PathF,Owner,Extension,StateF,LastSync,InitialDate,idConfiguration,lastModified,FullPath) VALUES ('{0}', '{1}', '{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}');", Escape(localFile.FileName), localFile.Size, Escape(localFile.Path), Escape(localFile.Owner), Escape(localFile.Extension), localFile.State, Escape(localFile.LastSync), Escape(localFile.initiateDate), localFile.idConfig, Escape(localFile.LastModified), Escape(localFile.FullPath));

                using (SQLConnection sql_con = new SQLConnection())
                {
                    sql_con.ExecuteNonQuery(stm);

                }

            }

            catch (Exception ex)
            {
                log.Instance.Warning("Unable to save new files", ex.Message);
            }

            
        
        }

        /// <summary>
        /// Changes only StateF and AmazonFileName, and matches on both FullPath and
        /// IdConfiguration. A path tracked under several configurations is therefore updated for
        /// just the one in localFile.idConfig.
        /// </summary>
        public void UpdateFileState(FileClass localFile, string amazonFileName)
        {

            try
            {
                string stm = string.Format("update FilesIni set StateF={0}, AmazonFileName='{1}' where FullPath='{2}' and IdConfiguration = '{3}'", localFile.State, Escape(amazonFileName), Escape(localFile.FullPath), localFile.idConfig);

                using (SQLConnection sql_con = new SQLConnection())
                {
                    sql_con.ExecuteNonQuery(stm);

                }

            }

            catch (Exception ex)
            {
                log.Instance.Warning("Unable to update file state",ex.Message);
            }
        }

        /// <summary>
        /// Matches on FullPath alone, so every FilesIni row with that path is rewritten whatever
        /// its idConfiguration. The idConfiguration and AmazonFileName columns are never changed by
        /// this method.
        /// </summary>
        public void UpdateFile(FileClass localFile)
        {

            try
            {
                string stm = string.Format("update FilesIni set FileName='{0}', SizeF='{1}', PathF='{2}',Owner='{3}',Extension='{4}',StateF='{5}',LastSync='{6}',InitialDate='{7}',LastModified='{8}' where FullPath='{9}'", Escape(localFile.FileName), localFile.Size, Escape(localFile.Path), Escape(localFile.Owner), Escape(localFile.Extension), localFile.State, Escape(localFile.LastSync), Escape(localFile.initiateDate), Escape(localFile.LastModified), Escape(localFile.FullPath));

                using (SQLConnection sql_con = new SQLConnection())
                {
                    sql_con.ExecuteNonQuery(stm);

                }

            }

            catch (Exception ex)
            {
                log.Instance.Warning("Unable to update file state", ex.Message);
            }
        }

        /// <summary>
        /// Esta funcion es usada para borrar el archivo de la base de datos
        /// </summary>
        /// <param name="fullPath"></param>
        public void DeleteFile(string fullPath)
        {
            // Deletes every FilesIni row with this exact path, across all configurations.
            try {
                string stm = String.Format("delete from FilesIni where FullPath='{0}'", Escape(fullPath));
                using (SQLConnection sql_con = new SQLConnection())
                {
                    sql_con.ExecuteNonQuery(stm);
                }
            }catch(Exception ex) {
                log.Instance.Warning("DeleteFile: ", ex.Message);
            }
        }

        /// <summary>
        /// Empty, because each method opens and disposes its own connection and the class keeps
        /// nothing else to release.
        /// </summary>
        public void Dispose()
        {
        }





        /// <summary>
        /// True when the query returns at least one Schedule row for this idConfig. False when none
        /// exists or the query throws.
        /// </summary>
        public bool exisSchedule(string idConfig)
        {
            bool res = false;
            try
            {
                string stm = string.Format("select * from Schedule where idConfig = '{0}'", Escape(idConfig));

                using (SQLConnection sql_con = new SQLConnection())
                {
                    SQLiteDataReader reader = sql_con.ExecuteReader(stm);
                    res = reader.Read();
                }

            }
            catch (Exception ex)
            {
                log.Instance.Warning("gestorDB", ex);
            }
            return res;
        }

        /// <summary>
        /// Runs one UPDATE per item, each on its own connection. A failing item is logged inside
        /// updateIndividualSchedule and the loop carries on with the rest. A null list throws
        /// NullReferenceException to the caller, because the loop is outside any try.
        /// </summary>
        public void updateSchedule(List<ScheduleClass> localSchedule)
        {

            foreach (ScheduleClass item in localSchedule)
            {
                updateIndividualSchedule(item);
            }

        }

        /// <summary>
        /// The WHERE clause matches on idConfig alone, so every Schedule row of that configuration
        /// gets this item's Day and Hour. With several items for the same idConfig, all those rows
        /// end up holding the values of the last item processed.
        /// </summary>
        private void updateIndividualSchedule(ScheduleClass item)
        {

            try
            {
                string stm = string.Format("UPDATE Schedule Set Day='{0}', Hour='{1}' WHERE idConfig='{2}';", Escape(item.Day), Escape(item.Hour), Escape(item.IdConfig));

                using (SQLConnection sql_con = new SQLConnection())
                {
                    sql_con.ExecuteNonQuery(stm);

                }

            }

            catch (Exception ex)
            {
                log.Instance.Warning("gestorDB", ex);
            }


        }

        /// <summary>
        /// Inserts one Schedule row per item without looking for existing rows; exisSchedule is the
        /// check for that. As with updateSchedule, one failing item is logged and skipped, and a
        /// null list throws to the caller.
        /// </summary>
        public void creadeSchedule(List<ScheduleClass> localSchedule)
        {
            foreach (ScheduleClass item in localSchedule)
            {
                createIndividualSchedule(item);
            }

        }

        /// <summary>
        /// Each item is written on its own connection, so items inserted before a failure stay in
        /// the table.
        /// </summary>
        private void createIndividualSchedule(ScheduleClass item)
        {

            try
            {
                string stm = string.Format("insert into Schedule (Day,Hour,idConfig) values ('{0}','{1}','{2}')", Escape(item.Day), Escape(item.Hour), Escape(item.IdConfig));

                using (SQLConnection sql_con = new SQLConnection())
                {
                    sql_con.ExecuteNonQuery(stm);

                }

            }

            catch (Exception ex)
            {
                log.Instance.Warning("gestorDB", ex);
            }


        }


        /// <summary>
        /// Returns, as strings, the IDs of every configuration whose UserC is 'installation', the
        /// same user that readConfiguration falls back to. The list is empty when there are none or
        /// on error.
        /// </summary>
        public List<string> getDefaultConfiguration()
        {
            List<string> res = new List<string>();
            try
            {
                string stm = "select ID from Configuration where UserC = 'installation'";

                using (SQLConnection sql_con = new SQLConnection())
                {
                    SQLiteDataReader reader = sql_con.ExecuteReader(stm);
                    while (reader.Read())
                    {
                        res.Add(reader[0].ToString());
                    }
                }

            }
            catch (Exception ex)
            {
                log.Instance.Warning("gestorDB", ex);
            }
            return res;
        }

        /// <summary>
        /// Removes only the Configuration row; this method issues no delete on FilesIni, Schedule
        /// or accountsTokens rows that carry the same ID. The id is escaped and compared as a
        /// quoted value.
        /// </summary>
        public void deleteConfig(string id)
        {
            try
            {
                string stm = string.Format("delete from Configuration where ID='{0}'", Escape(id));

                using (SQLConnection sql_con = new SQLConnection())
                {
                    sql_con.ExecuteNonQuery(stm);

                }

            }
            catch (Exception ex)
            {
                log.Instance.Warning("updateConfiguration: ", ex.Message);
            }

            
        }

        /// <summary>
        /// Changes only UserC, Password and IdElement on row id, leaving the path, dates, schedule,
        /// plan and sync type as they were.
        /// </summary>
        public void updateConfiguration(string id, string user, string password, string idElement)
        {

            try
            {
                string stm = string.Format("UPDATE Configuration Set UserC='{0}', Password='{1}', IdElement='{2}' where ID='{3}';", Escape(user), Escape(password), Escape(idElement), Escape(id));

                using (SQLConnection sql_con = new SQLConnection())
                {
                    sql_con.ExecuteNonQuery(stm);

                }

            }

            catch (Exception ex)
            {
                log.Instance.Warning("updateConfiguration: ", ex.Message);
            }
        }

        /// <summary>
        /// Builds a map from column 3 to column 2 of this configuration's accountsTokens rows.
        /// getToken reads column 2 as the token, and saveToken stores the cloud name alongside it.
        /// The first value seen for a key is kept and later duplicates are skipped. A row that
        /// fails to read ends the loop, and the entries added before it are returned.
        /// </summary>
        public Dictionary<string, string> getClouds(int idConfig)
        {
            Dictionary<string, string> cloudaccounts = new Dictionary<string, string>();
            
            try
            {
                string stm = string.Format("select * from accountsTokens where idConfig='{0}'",idConfig);

                using (SQLConnection sql_con = new SQLConnection())
                {
                    SQLiteDataReader reader = sql_con.ExecuteReader(stm);
                    while (reader.Read())
                    {
                        // Column 3 is read twice, once for the lookup and once for the key, so
                        // both calls see the same row value.
                        if (!cloudaccounts.ContainsKey(reader.GetString(3)))
                        {
                            cloudaccounts.Add(reader.GetString(3), reader.GetString(2));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Instance.Warning("CloudsByUser: ", ex.Message+ex.StackTrace);
            }
            return cloudaccounts;
        }
        //Gets all information regarding clouds for the Default Installation User
        public Dictionary<string, string> getClouds()
        {
            Dictionary<string, string> cloudaccounts = new Dictionary<string, string>();

            try
            {
                // Reads token rows of every configuration, not only the default user's, so with
                // duplicate keys the first row read decides the value.
                string stm = string.Format("select * from accountsTokens");

                using (SQLConnection sql_con = new SQLConnection())
                {
                    SQLiteDataReader reader = sql_con.ExecuteReader(stm);
                    while (reader.Read())
                    {
                        // This inner try skips a row whose column 2 or 3 cannot be read as a
                        // string and keeps looping. In the idConfig overload, one such row ends
                        // the whole read.
                        try
                        {
                            if (!cloudaccounts.ContainsKey(reader.GetString(3)))
                            {
                                cloudaccounts.Add(reader.GetString(3), reader.GetString(2));
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Instance.Warning("CloudsByUser: ", ex.Message + ex.StackTrace);
            }
            return cloudaccounts;
        }

        /// <summary>
        /// Always inserts a new token row. existTokenConfiguration is the check for an existing
        /// idConfig and cloud pair, since this method does none.
        /// </summary>
        public void saveToken(string token, int idClient, string cloud)
        {
            try
            {
                string stm = string.Format("INSERT INTO accountsTokens (idConfig, Token, cloud) VALUES ('{0}', '{1}', '{2}');", idClient, Escape(token), Escape(cloud));

                using (SQLConnection sql_con = new SQLConnection())
                {
                    sql_con.ExecuteNonQuery(stm);

                }

            }

            catch (Exception ex)
            {
                log.Instance.Warning("createConfiguration: ", ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Substring search on FileName that ignores case: both the column and the text are
        /// lowered, so "Rep" finds "report.pdf". % and _ typed in the text keep their LIKE wildcard
        /// meaning. A null text throws at ToLower inside the try, which yields an empty list.
        /// </summary>
        public List<FileClass> getFiles(string text)
        {
            List<FileClass> list = new List<FileClass>();
            FileClass file= null;

            try
            {
                string stm = string.Format("select * from FilesIni where LOWER(FileName) like '%{0}%'", Escape(text.ToLower()));

                using (SQLConnection sql_con = new SQLConnection())
                {
                    SQLiteDataReader reader = sql_con.ExecuteReader(stm);
                    while (reader.Read())
                    {
                        // A new FileClass is created for each row, so every list entry is a
                        // separate object even though the variable is reused.
                        file = new FileClass();
                        file.idFile = reader.GetInt32(0);
                        file.FileName = reader.GetString(1);
                        file.Size = (long)reader.GetDouble(2);
                        file.Path = reader.GetString(3);
                        file.Owner = reader.GetString(4);
                        file.Extension = reader.GetString(5);
                        file.State = reader.GetInt32(6);
                        file.LastSync = reader.GetString(7);
                        file.initiateDate = reader.GetString(8);
                        file.idConfig = reader.GetInt32(9);
                        file.FullPath = reader.GetString(10);
                        file.LastModified = reader.GetString(11);
                        list.Add(file);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Instance.Warning("NextPendingFile", ex.StackTrace);
            }

            return list;
        }


        /// <summary>
        /// Counts every FilesIni row across all configurations. Returns 0 when the table is empty
        /// or the query fails.
        /// </summary>
        public int getFilesCount()
        {
            int totalFilesCount = 0;
          
            try
            {
                string stm = string.Format("select count(*) from Filesini");

                using (SQLConnection sql_con = new SQLConnection())
                {
                    SQLiteDataReader reader = sql_con.ExecuteReader(stm);
                    if (reader.Read())
                    {
                        totalFilesCount = Convert.ToInt32(reader[0].ToString());
                    }
                    
                }
            }
            catch (Exception ex)
            {
                log.Instance.Warning("NextPendingFile", ex.StackTrace);
            }

            return totalFilesCount;
        }

        /// <summary>
        /// Counts rows whose StateF is the literal 0, across all configurations. 0 is returned both
        /// for no such rows and on error.
        /// </summary>
        public int getPendingFiles()
        {
            int pendingFilesCount = 0;

            try
            {
                string stm = string.Format("select count(*) from Filesini where statef = 0");

                using (SQLConnection sql_con = new SQLConnection())
                {
                    SQLiteDataReader reader = sql_con.ExecuteReader(stm);
                    if (reader.Read())
                    {
                        pendingFilesCount = Convert.ToInt32(reader[0].ToString());
                    }

                }
            }
            catch (Exception ex)
            {
                log.Instance.Warning("NextPendingFile", ex.StackTrace);
            }

            return pendingFilesCount;
        }
        /// <summary>
        /// Counts rows whose StateF is the literal 1, again across all configurations, and returns
        /// 0 on error.
        /// </summary>
        public int getUploadedFiles()
        {
            int pendingFilesCount = 0;

            try
            {
                string stm = string.Format("select count(*) from Filesini where statef = 1");

                using (SQLConnection sql_con = new SQLConnection())
                {
                    SQLiteDataReader reader = sql_con.ExecuteReader(stm);
                    if (reader.Read())
                    {
                        pendingFilesCount = Convert.ToInt32(reader[0].ToString());
                    }

                }
            }
            catch (Exception ex)
            {
                log.Instance.Warning("NextPendingFile", ex.StackTrace);
            }

            return pendingFilesCount;
        }

        /// <summary>
        /// Looks for configurations matching both PathC and UserC and returns the ID of the last
        /// one read. Errors are swallowed without logging.
        /// </summary>
        public int getIdConfig(ConfigurationClass userConfiguration)
        {
            
            ConfigurationClass config = null;
            
            try
            {
                string stm = string.Format("select * from Configuration where PathC = '{0}' and UserC = '{1}'", Escape(userConfiguration.Path), Escape(userConfiguration.User));

            using (SQLConnection sql_con = new SQLConnection())
            {
                SQLiteDataReader reader = sql_con.ExecuteReader(stm);
                while (reader.Read())
                {
                    config = new ConfigurationClass();
                    config.ID = Convert.ToInt32(reader["ID"].ToString());
                    config.Path = reader.GetString(1);
                    config.User = reader.GetString(2);
                    config.UploadDate = reader.GetString(3);
                    config.Schedule = reader.GetString(4);
                    config.Plan = reader.GetString(5);
                    config.TypeOfSync = reader.GetInt32(6);
                    config.IdElement = reader.GetInt32(7);
                    config.password = reader.GetString(8);
                }
            }
            }
            catch (Exception ex)
            {
                
            }
            
            // 0 means no row matched or the query failed before a row was read, so callers see
            // both cases as 0.
            return config == null ? 0 : config.ID;
        }

        /// <summary>
        /// Returns every configuration whose PathC equals that of configuration idConfig, including
        /// that configuration itself. When the ID has no row, the subquery yields NULL, the =
        /// comparison is never true, and the list is empty.
        /// </summary>
        public List<ConfigurationClass> getIdConfigsForFiles(int idConfig)
        {

            List<ConfigurationClass> list = new List<ConfigurationClass>();
            ConfigurationClass config = null;

            try
            {
                string stm = string.Format("SELECT * FROM CONFIGURATION a1 where a1.PathC = (select PathC from configuration where ID='{0}')",idConfig);

                using (SQLConnection sql_con = new SQLConnection())
                {
                    SQLiteDataReader reader = sql_con.ExecuteReader(stm);
                    while (reader.Read())
                    {
                        config = new ConfigurationClass();
                        config.ID = Convert.ToInt32(reader["ID"].ToString());
                        config.Path = reader.GetString(1);
                        config.User = reader.GetString(2);
                        config.UploadDate = reader.GetString(3);
                        config.Schedule = reader.GetString(4);
                        config.Plan = reader.GetString(5);
                        config.TypeOfSync = reader.GetInt32(6);
                        config.IdElement = reader.GetInt32(7);
                        config.password = reader.GetString(8);
                        list.Add(config);
                    }
                }
            }
            catch (Exception ex)
            {

            }

            return list;
            
        }

        /// <summary>
        /// SQL AND binds tighter than OR, so this matches a row with both this path and this user,
        /// or any row of this user whose PathC is empty. For example, a user created through the
        /// three-argument createConfiguration, which leaves PathC empty, counts as existing for any
        /// path.
        /// </summary>
        public bool existConfiguration(ConfigurationClass userConfiguration)
        {
            try
            {
                string stm = string.Format("select * from Configuration where PathC = '{0}' and UserC = '{1}' or PathC = '' and UserC='{1}'", Escape(userConfiguration.Path), Escape(userConfiguration.User));

                using (SQLConnection sql_con = new SQLConnection())
                {
                    SQLiteDataReader reader = sql_con.ExecuteReader(stm);
                    // Returns at the first row read, so the loop body runs at most once.
                    while (reader.Read())
                    {
                        return true;
                    }
                }

            }

            catch (Exception ex)
            {
                log.Instance.Warning("existConfiguration: ", ex.Message);
            }

            return false;

        }

        /// <summary>
        /// True when the query returns a token row for this configuration and cloud name. Errors
        /// are swallowed without logging and give false.
        /// </summary>
        public bool existTokenConfiguration(int idConfig, string cloudName)
        {
            try
            {
                string stm = string.Format("select * from accountsTokens where idConfig = '{0}' and cloud = '{1}'", idConfig, Escape(cloudName));

                using (SQLConnection sql_con = new SQLConnection())
                {
                    SQLiteDataReader reader = sql_con.ExecuteReader(stm);
                    while (reader.Read())
                    {
                        return true;
                    }
                }

            }

            catch (Exception ex)
            {
            }

            return false;

        }

        /// <summary>
        /// Searches the token rows of every configuration for this cloud name. When several rows
        /// match, the last row read wins. An empty string means no row was found or the query
        /// failed.
        /// </summary>
        public String getToken(string cloudName)
        {
            string tokenValue = "";
            try
            {
                string stm = string.Format("select * from accountsTokens where cloud = '{0}'", Escape(cloudName));

                using (SQLConnection sql_con = new SQLConnection())
                {
                    SQLiteDataReader reader = sql_con.ExecuteReader(stm);
                    while (reader.Read())
                    {
                    tokenValue = reader.GetString(2);
                    }
                }

            }
            catch (Exception ex)
            {
                log.Instance.Warning("getToken: ", ex.Message);
            }
            return tokenValue;
        }

        /// <summary>
        /// Joins accountsTokens to configuration on IdConfig = ID for the given user, giving one
        /// entry per token row with both IDs, the folder path and the cloud name. Errors are
        /// swallowed without logging; a failure partway through returns the entries read so far.
        /// </summary>
        public List<SyncFolderCloud> getCloudsFolderSetting(string user)
        {
            List<SyncFolderCloud> list = new List<SyncFolderCloud>();
            SyncFolderCloud accountT;

            try
            {
                string stm = string.Format("select c1.ID,a1.ID, c1.PathC, a1.cloud from accountsTokens a1,configuration c1 where a1.IdConfig = c1.ID and c1.UserC='{0}'", Escape(user));

                using (SQLConnection sql_con = new SQLConnection())
                {
                    SQLiteDataReader reader = sql_con.ExecuteReader(stm);
                    while (reader.Read())
                    {
                        accountT = new SyncFolderCloud();
                        accountT.configID = reader.GetInt32(0);
                        accountT.cloudID = reader.GetInt32(1);
                        accountT.path = reader.GetString(2);
                        accountT.cloudName = reader.GetString(3);
                        list.Add(accountT);
                    }
                }

            }
            catch (Exception ex)
            {
            }
            return list;
        }

        /// <summary>
        /// Takes object parameters so numeric or string IDs both work; Escape turns each into text
        /// through ToString. A row is deleted only when the token ID and its configuration ID both
        /// match.
        /// </summary>
        public void deleteConfigToken(object idConfig, object idToken)
        {
            try
            {
                string stm = string.Format("delete from accountsTokens where id='{0}' and idConfig = '{1}'", Escape(idToken), Escape(idConfig));

                using (SQLConnection sql_con = new SQLConnection())
                {
                    sql_con.ExecuteNonQuery(stm);

                }

            }
            catch (Exception ex)
            {
            }
            
        }

        /// <summary>
        /// Doubles every single quote so a value can sit inside a single-quoted SQL literal; for
        /// example, it's becomes it''s. Non-string values go through ToString first.
        /// </summary>
        private static string Escape(object value)
        {
            // Null stays null. string.Format then inserts it as empty text, so a null field is
            // written as '' rather than as SQL NULL.
            return value == null ? null : value.ToString().Replace("'", "''");
        }
    }

}
