// Stand-in for Microsoft.Xna.Framework.Storage (the Xbox memory-card device), which MonoGame does not have.
// A container is a folder under RootFolder (the user's local application data by default) and its files are
// real files. The selector and the container open at once, calling back on the calling thread.
using System;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public static string RootFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RadRaygun");

        class Result : IAsyncResult
        {
            public object AsyncState { get; set; }
            public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
            public object Value;
        }

        static IAsyncResult Complete(object value, AsyncCallback callback, object state)
        {
            Result result = new Result { AsyncState = state, Value = value };
            if (callback != null)
                callback(result);
            return result;
        }

        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return Complete(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((Result)result).Value;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return Complete(new StorageContainer(Path.Combine(RootFolder, displayName)), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((Result)result).Value;
        }
    }

    public class StorageContainer : IDisposable
    {
        readonly string folder;

        internal StorageContainer(string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
        }

        public bool FileExists(string file) { return File.Exists(Path.Combine(folder, file)); }

        public void DeleteFile(string file) { File.Delete(Path.Combine(folder, file)); }

        public Stream CreateFile(string file) { return File.Create(Path.Combine(folder, file)); }

        public Stream OpenFile(string file, FileMode mode) { return File.Open(Path.Combine(folder, file), mode); }

        /// <summary>
        /// Dispose does nothing in this stub, while in XNA 4.0 disposing a StorageContainer is what
        /// commits its changes.
        /// </summary>
        public void Dispose() { }
    }
}
