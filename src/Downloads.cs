using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    /// <summary>
    /// The game's update and notification client. Everything is read over HTTP from the update
    /// server, whose address is a setting: the KITTY_UPDATE_SERVER environment variable, else the
    /// first line of updateserver.txt beside the executable, else http://127.0.0.1:8765/ (this
    /// machine; stubs/UpdateServer serves the files there). The server holds plain text files:
    /// version.txt (newest build number, its name, the address of the update file, one per line)
    /// and notifications.txt (one notification per line: id|title|message|image file, the image
    /// optional); lines starting with '#' are comments. Reads run on background threads with a
    /// short timeout; a failed read leaves the results empty and still reports the read done, so
    /// nothing waits on a missing server.
    /// </summary>
    public static class Downloads
    {
        const string serversetting = "KITTY_UPDATE_SERVER";
        const string serverfile = "updateserver.txt";
        const string defaultserver = "http://127.0.0.1:8765/";
        const int timeout = 3000;

        /// <summary>
        /// The content folder; notification images are stored in its notifications folder.
        /// </summary>
        public static string contentRootDirectory = "Content";
        public static volatile bool websitedataread;
        public static volatile bool updatedataread;
        public static volatile bool checkingForUpdate;
        /// <summary>
        /// The result of the last update check. updateURL is "" when the server could not be
        /// read.
        /// </summary>
        public static int updateBuild;
        public static string updateName = "";
        public static string updateURL = "";
        public static volatile bool downloadingUpdate;
        /// <summary>
        /// From 0 to 1 while the update downloads; filesize is in bytes, 0 while unknown.
        /// </summary>
        public static float percentdownloaded;
        public static long filesize;
        public static volatile bool newUpdateDownloaded;
        /// <summary>
        /// Builds whose update offer the player turned down.
        /// </summary>
        public static List<int> dismissedupdates = new List<int>();
        /// <summary>
        /// Ids of the notifications already added to the menu messages.
        /// </summary>
        public static int[] viewednotifications = new int[0];

        static Uri ServerAddress()
        {
            string address = Environment.GetEnvironmentVariable(serversetting);
            if (string.IsNullOrEmpty(address))
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, serverfile);
                if (File.Exists(path))
                {
                    address = File.ReadAllLines(path).FirstOrDefault();
                }
            }
            if (string.IsNullOrEmpty(address) || address.Trim() == "")
            {
                address = defaultserver;
            }
            address = address.Trim();
            if (!address.EndsWith("/"))
            {
                address += "/";
            }
            return new Uri(address);
        }

        static HttpWebRequest Request(Uri address)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(address);
            request.Timeout = timeout;
            request.ReadWriteTimeout = timeout;
            return request;
        }

        static string[] ReadLines(Uri address)
        {
            using (WebResponse response = Request(address).GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                // Lines starting with '#' are comments.
                return reader.ReadToEnd().Replace("\r", "").Split('\n').Where(line => !line.StartsWith("#")).ToArray();
            }
        }

        static void ReadFile(Uri address, string path)
        {
            using (WebResponse response = Request(address).GetResponse())
            using (Stream stream = response.GetResponseStream())
            using (FileStream file = new FileStream(path, FileMode.Create))
            {
                stream.CopyTo(file);
            }
        }

        /// <summary>
        /// Runs on a background thread at start-up, after the save is loaded. Each notification
        /// not seen before becomes a menu message from the maker, with its image stored in the
        /// content folder.
        /// </summary>
        public static void ReadWebsiteData()
        {
            try
            {
                Uri server = ServerAddress();
                foreach (string line in ReadLines(new Uri(server, "notifications.txt")))
                {
                    string[] fields = line.Split('|');
                    int id;
                    if (fields.Length < 3 || !int.TryParse(fields[0], out id) || viewednotifications.Contains(id))
                    {
                        continue;
                    }
                    string texturename = "";
                    if (fields.Length > 3 && fields[3].Trim() != "")
                    {
                        string image = Path.GetFileName(fields[3].Trim());
                        try
                        {
                            Directory.CreateDirectory(Path.Combine(contentRootDirectory, "notifications"));
                            ReadFile(new Uri(server, image), Path.Combine(Path.Combine(contentRootDirectory, "notifications"), image));
                            texturename = "\\notifications\\" + image;
                        }
                        catch (Exception) { }
                    }
                    // A texture width of -1 shows the whole image.
                    Main.MenuMessage message = new Main.MenuMessage(fields[1], fields[2], texturename, new Rectangle(0, 0, -1, -1),
                        new Color((byte)80, (byte)120, (byte)200), new Color((byte)20, (byte)40, (byte)80), 0);
                    message.externalmessage = true;
                    Main.menumessages.Add(message);
                    viewednotifications = viewednotifications.Concat(new int[] { id }).ToArray();
                }
            }
            catch (Exception) { }
            websitedataread = true;
        }

        /// <summary>
        /// Starts reading the newest build from the server. When updatedataread turns true,
        /// updateBuild, updateName and updateURL hold the answer; the caller clears
        /// checkingForUpdate once it has shown it.
        /// </summary>
        public static void CheckForProgramUpdates()
        {
            updatedataread = false;
            checkingForUpdate = true;
            Thread thread = new Thread(ReadUpdateData);
            thread.IsBackground = true;
            thread.Start();
        }

        static void ReadUpdateData()
        {
            int build = 0;
            string name = "";
            string url = "";
            try
            {
                Uri server = ServerAddress();
                string[] lines = ReadLines(new Uri(server, "version.txt"));
                build = int.Parse(lines[0].Trim());
                name = lines[1].Trim();
                url = new Uri(server, lines[2].Trim()).AbsoluteUri;
            }
            catch (Exception)
            {
                url = "";
            }
            updateBuild = build;
            updateName = name;
            updateURL = url;
            updatedataread = true;
        }

        /// <summary>
        /// Yes on the update offer: downloads the update file into the data folder's updates
        /// folder on a background thread.
        /// </summary>
        public static bool DownloadUpdate(SaveLoad.WindowHandle window)
        {
            percentdownloaded = 0;
            filesize = 0;
            downloadingUpdate = true;
            string address = updateURL;
            Thread thread = new Thread(() => ReadUpdateFile(address));
            thread.IsBackground = true;
            thread.Start();
            return true;
        }

        static void ReadUpdateFile(string address)
        {
            try
            {
                Uri uri = new Uri(address);
                string folder = Path.Combine(Main.datapath, "updates");
                Directory.CreateDirectory(folder);
                string path = Path.Combine(folder, Path.GetFileName(uri.LocalPath));
                using (WebResponse response = Request(uri).GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (FileStream file = new FileStream(path + ".part", FileMode.Create))
                {
                    filesize = Math.Max(0, response.ContentLength);
                    byte[] buffer = new byte[8192];
                    long total = 0;
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        file.Write(buffer, 0, read);
                        total += read;
                        if (filesize > 0)
                        {
                            percentdownloaded = (float)total / filesize;
                        }
                    }
                }
                File.Copy(path + ".part", path, true);
                File.Delete(path + ".part");
                percentdownloaded = 1;
                newUpdateDownloaded = true;
            }
            catch (Exception)
            {
                // Added before downloadingUpdate clears, while the menu still holds its messages.
                Main.menumessages.Add(new Main.MenuMessage("Error", "The update could not be downloaded.", "enemies28", new Rectangle(448, 64, 64, 64), Color.Gray, new Color(0.5f, 0, 0), 0));
            }
            downloadingUpdate = false;
        }

        /// <summary>
        /// No on the update offer: later automatic checks stay quiet about this build.
        /// </summary>
        public static bool DismissUpdate(SaveLoad.WindowHandle window)
        {
            if (!dismissedupdates.Contains(updateBuild))
            {
                dismissedupdates.Add(updateBuild);
            }
            return true;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        const uint FLASHW_ALL = 3;

        [DllImport("user32.dll", EntryPoint = "FlashWindowEx")]
        static extern bool FlashWindowExWin32(ref FLASHWINFO info);

        /// <summary>
        /// Flashes the window's caption and taskbar button once to ask for attention. Only Windows
        /// has user32; elsewhere this does nothing.
        /// </summary>
        public static bool FlashWindowEx(Form form)
        {
            try
            {
                FLASHWINFO info = new FLASHWINFO();
                info.cbSize = (uint)Marshal.SizeOf(typeof(FLASHWINFO));
                info.hwnd = form.Handle;
                info.dwFlags = FLASHW_ALL;
                info.uCount = 1;
                info.dwTimeout = 0;
                return FlashWindowExWin32(ref info);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
