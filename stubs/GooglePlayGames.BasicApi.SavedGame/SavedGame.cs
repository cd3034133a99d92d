// Stand-in for GooglePlayGames.BasicApi.SavedGame: saved games are files under persistentDataPath/cloud.
using System;
using System.IO;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success = 1
    }

    public interface ISavedGameMetadata
    {
    }

    public interface IConflictResolver
    {
        void ChooseMetadata(ISavedGameMetadata chosenMetadata);
    }

    public delegate void ConflictCallback(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData,
        ISavedGameMetadata unmerged, byte[] unmergedData);

    public struct SavedGameMetadataUpdate
    {
        public struct Builder
        {
            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict,
            ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);

        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);

        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    internal class SavedGameMetadata : ISavedGameMetadata
    {
        public string FilePath;
    }

    internal class SavedGameClient : ISavedGameClient
    {
        /// <summary>
        /// Ignores source and never calls conflictCallback; the real client opens a snapshot in
        /// Play Games cloud storage, not a local file.
        /// </summary>
        public void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict,
            ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
        {
            string folder = Path.Combine(Application.persistentDataPath, "cloud");
            Directory.CreateDirectory(folder);
            completedCallback(SavedGameRequestStatus.Success, new SavedGameMetadata { FilePath = Path.Combine(folder, filename) });
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            string path = ((SavedGameMetadata)metadata).FilePath;
            completedCallback(SavedGameRequestStatus.Success, File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
        }

        /// <summary>
        /// updateForMetadata is ignored and every call reports Success, whereas the real client can
        /// fail.
        /// </summary>
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            string path = ((SavedGameMetadata)metadata).FilePath;
            File.WriteAllBytes(path, updatedBinaryData);
            Debug.Log("Play Games: saved game " + Path.GetFileName(path) + " written (" + updatedBinaryData.Length + " bytes)");
            callback(SavedGameRequestStatus.Success, metadata);
        }
    }
}
