using System;
using System.IO;
using Telerik.Framework;
using Telerik.Search.Common;
using Telerik.Utilities;

namespace Telerik.Search.Engine
{
    /// <summary>
    /// Locks the indexing synchronization among all apps which use indexer's API.
    /// </summary>
    public static class SyncManager
    {
        /// <summary>
        /// Lock objects and the lock stream are static, so a single lock file is held per process
        /// regardless of provider.
        /// </summary>
        private static object ObjSyncRelease
        {
            get
            {
                if (objSyncRelease != null)
                    return objSyncRelease;
                else
                    return objSyncRelease = new object();
            }
        }

        private static object ObjSyncLock
        {
            get
            {
                if (objSyncLock != null)
                    return objSyncLock;
                else
                    return objSyncLock = new object();
            }
        }

        private static FileStream LockStream
        {
            get
            {
                return lockStream;
            }
            set
            {
                lockStream = value;
            }
        }

        public static void ObtainLock(string provider)
        {
            try
            {
                lock (ObjSyncLock)
                {
                    // The lock file sits in the parent of the index directory.
                    string lockFileName = PathUtil.GetIndexPhysicalPath(provider) + "\\..\\syncFile.sync";

                    // A lock file that exists while this process holds no stream, and that no other
                    // application holds open, is treated as left over from a dead holder.
                    if (!File.Exists(lockFileName) && LockStream == null)
                    {
                        LockStream = new FileStream(lockFileName, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None);
                        return;
                    }

                    if (!IsHeld(lockFileName))
                    {
                        // In that case the index files are deleted and the lock is cleared, and
                        // the next attempt recreates the lock.
                        DirectoryInfo dir = new DirectoryInfo(PathUtil.GetIndexPhysicalPath(provider));
                        try
                        {
                            foreach (FileInfo fi in dir.GetFiles())
                            {
                                fi.Delete();
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Exception(ex);
                        }

                        Release(provider);
                    }
                    else
                    {
                        // Waits in 50 ms steps until the file disappears, without a timeout.
                        while (File.Exists(lockFileName))
                        {
                            System.Threading.Thread.Sleep(50);
                        }
                    }

                    // Retries recursively once the state has changed.
                    ObtainLock(provider);
                }
            }
            catch
            {
                // Any failure releases the lock instead of propagating, so the caller continues
                // without holding it.
                Release(provider);
            }
        }

        /// <summary>
        /// The lock file is in use while this process holds its stream, or while another holder
        /// keeps it open, so that it cannot be opened for exclusive use; a file already removed
        /// counts as in use too, and the caller tries again. Checked under Release's lock, so a
        /// release in progress is not taken for a dead holder.
        /// </summary>
        private static bool IsHeld(string lockFileName)
        {
            lock (ObjSyncRelease)
            {
                if (LockStream != null)
                    return true;
                try
                {
                    using (new FileStream(lockFileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    {
                        return false;
                    }
                }
                catch (IOException)
                {
                    return true;
                }
            }
        }

        public static void Release(string provider)
        {
            try
            {
                lock (ObjSyncRelease)
                {
                    if (LockStream != null)
                    {
                        LockStream.Close();
                        LockStream = null;
                    }

                    string lockFileName = PathUtil.GetIndexPhysicalPath(provider) + "\\..\\syncFile.sync";

                    if (File.Exists(lockFileName))
                        File.Delete(lockFileName);
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        private static FileStream lockStream = null;
        private static object objSyncLock = new object();
        private static object objSyncRelease = new object();

    }
}
