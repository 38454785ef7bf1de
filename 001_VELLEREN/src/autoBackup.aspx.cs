/*
 * Runs a timed SQL Server backup into App_Data on a static timer that the first page construction
 * creates. Each tick writes the backup to a temporary file and then replaces autoBackup.bak with
 * it. The old backup is therefore deleted only after the new one has been produced. When the
 * database is not SQL Server or auto backup is off, the timer is closed and cleared, and a later
 * construction creates it again.
 */
namespace VELLEREN
{
    using System;
    using System.IO;
    using System.Timers;
    using System.Web.UI;

    public class autoBackup : System.Web.UI.Page
    {
        public static System.Timers.Timer Timer;
        private static readonly object TimerLock = new object();

        public autoBackup()
        {
            lock (TimerLock)
            {
                if (Timer != null)
                {
                    return;
                }
                Timer = new System.Timers.Timer();
                Timer.Elapsed += new System.Timers.ElapsedEventHandler(this.Timer_Elapsed);
                // autoBackupInterval counts minutes of 60000 ms each. For example, 30 gives
                // 1,800,000 ms.
                Timer.Interval = 60000.0 * swq.autoBackupInterval;
                Timer.AutoReset = true;
                Timer.Start();
            }
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (swq.DatabaseType == DatabaseType.SqlServer && (swq.autoBackup == true))
            {
                try
                {
                    // Stopped while the backup runs so the next tick cannot overlap it. The catch
                    // path restarts the timer after logging.
                    Timer.Stop();
                    string newFileName = swq.Path.SystemMapPath("App_Data/~autoBackup.bak");
                    string file = swq.Path.SystemMapPath("App_Data/autoBackup.bak");

                    db.Sys.Backup(newFileName);
                    if(File.Exists(file))
                    {
                        File.Delete(file);
                    }
                    File.Move(newFileName,file);

                    Timer.Start();
                }
                catch (Exception err)
                {
                    Timer.Stop();
                    swq.Web.SetLog("系统", 0, "", "", err);
                    Timer.Start();
                }
            }
            else
            {
                lock (TimerLock)
                {
                    if (Timer != null)
                    {
                        Timer.Close();
                        Timer.Dispose();
                        Timer = null;
                    }
                }
            }
        }
    }
}
