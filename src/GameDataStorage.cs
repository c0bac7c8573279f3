// What to save and load to memory card files;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;
using GameEngine;

namespace RadRaygun
{
    /// <summary>
    /// Static helper that asks a player to pick a storage device once and keeps it, then writes or
    /// reads one GameData object as an XML file in the "RadRaygun" container and reports back to
    /// Game when done.
    /// </summary>
    public class GameDataStorage
    {
        private static string _Key = "RadRaygunSave";

        /// <summary>
        /// Stays null until a player picks a device in the selector, so the selector is shown only
        /// until one pick succeeds; after that, Save and Load go straight to the device.
        /// </summary>
        static StorageDevice storageDevice;
        static GameData _GameData;
        /// <summary>
        /// Must be set before any save or load finishes, because SaveToDevice and LoadFromDevice
        /// call back into it.
        /// </summary>
        public static RadRaygun Game;
        private static object stateobj;

        public static void Save(PlayerIndex playerIndex, GameData gameData)
        {
            // Kept in a field rather than passed on because, when the selector runs, SaveToDevice
            // is reached later from the callback and reads the data from here.
            _GameData = gameData;
            if (storageDevice == null)
            {
                stateobj = "StorageDeviceSaveCallback for Player " + playerIndex.ToString();
                // Returns at once; the save happens in StorageDeviceSaveCallback after the player
                // picks a device.
                StorageDevice.BeginShowSelector(playerIndex, StorageDeviceSaveCallback, stateobj);
            }
            else
            {
                SaveToDevice();
            }
        }

        private static void SaveToDevice()
        {
            IAsyncResult result = storageDevice.BeginOpenContainer("RadRaygun", null, null);
            // Blocks the calling thread until the container is open.
            result.AsyncWaitHandle.WaitOne();

            StorageContainer container = storageDevice.EndOpenContainer(result);
            result.AsyncWaitHandle.Close();
            string filename = "RR_" + _Key + ".xml";

            // The old save is deleted first so that only the newly written XML is left under this
            // name.
            if (container.FileExists(filename))
                container.DeleteFile(filename);

            Stream stream = container.CreateFile(filename);

            XmlSerializer serializer = new XmlSerializer(typeof(GameData));
            serializer.Serialize(stream, _GameData);

            stream.Close();
            container.Dispose();
            // Called only after the stream is closed and the container disposed.
            Game.GameSaveComplete();
        }

        public static void Load(PlayerIndex playerIndex)
        {
            if (storageDevice == null)
            {
                stateobj = "StorageDeviceLoadCallback for Player " + playerIndex.ToString();
                StorageDevice.BeginShowSelector(playerIndex, StorageDeviceLoadCallback, stateobj);
            }
            else
            {
                LoadFromDevice();
            }
        }

        private static void LoadFromDevice()
        {
            IAsyncResult result = storageDevice.BeginOpenContainer("RadRaygun", null, null);
            result.AsyncWaitHandle.WaitOne();

            StorageContainer container = storageDevice.EndOpenContainer(result);
            result.AsyncWaitHandle.Close();
            string filename = "RR_" + _Key + ".xml";

            // With no save file, the container is released and nothing is reported, so
            // GameLoadComplete is never called.
            if (!container.FileExists(filename))
            {
                container.Dispose();
                return;
            }

            Stream stream = container.OpenFile(filename, FileMode.Open);

            XmlSerializer serializer = new XmlSerializer(typeof(GameData));
            // Also replaces the shared _GameData field that Save uses.
            _GameData = (GameData)serializer.Deserialize(stream);

            stream.Close();
            container.Dispose();

            Game.GameLoadComplete(_GameData);
        }

        static void StorageDeviceSaveCallback(IAsyncResult result)
        {
            if (result != null && result.IsCompleted)
            {
                // If no device comes back, the cache stays null, nothing is saved and
                // GameSaveComplete is not called, so the next Save shows the selector again.
                storageDevice = StorageDevice.EndShowSelector(result);
                if (storageDevice != null)
                    SaveToDevice();
            }
        }

        static void StorageDeviceLoadCallback(IAsyncResult result)
        {
            if (result != null && result.IsCompleted)
            {
                // Works like the save callback: with no device, nothing loads and the next Load
                // shows the selector again.
                storageDevice = StorageDevice.EndShowSelector(result);
                if (storageDevice != null)
                    LoadFromDevice();
            }
        }
    }
}
