/*
 * Watches one folder for newly created files that match a name pattern and passes the full path of
 * each new file to the subscribers of ReceivePacket. Callers set Path and FileName, subscribe to
 * ReceivePacket, then call Run. All state is static, so one folder and one pattern are shared
 * across the process.
 */
using System.IO;
using System.Security.Permissions;

namespace DordeRen
{
    class DirListner
    {
        private static string _path;
        public static string Path
        {
            get
            {
                return _path;
            }

            set
            {
                _path = value;
            }
        }

        private static string _file;
        public static string FileName
        {
            get
            {
                return _file;
            }

            set
            {
                _file = value;
            }
        }

        /// <summary>
        /// Subscribers receive the full path of the created file, not its contents.
        /// </summary>
        public delegate void ReceivePacketHandeler(string buffer);
        public static event ReceivePacketHandeler ReceivePacket;
        private static void OnReceivePacket(string buffer)
        {
            if (buffer == null) return;
            ReceivePacket(buffer);
        }

        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        public static void Run()
        {
            FileSystemWatcher watcher = new FileSystemWatcher();
            watcher.Path = Path;
            watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.LastAccess
                                 | NotifyFilters.FileName | NotifyFilters.DirectoryName;

            // Filter accepts wildcards, so a pattern such as "*.xml" matches many files.
            watcher.Filter = FileName;

            // Only creation is handled, so writes, accesses and renames reach no handler even
            // though NotifyFilter lists them.
            watcher.Created += new FileSystemEventHandler(OnChanged);

            watcher.EnableRaisingEvents = true;
        }

        private static void OnChanged(object source, FileSystemEventArgs e)
        {
            OnReceivePacket(e.FullPath);
        }

    }
}
