// Stand-in for Google Play Games' saved games (GooglePlayGames.BasicApi.SavedGame): each saved game is a file under Application.persistentDataPath/SavedGames, its metadata in a ".meta" file beside it.
using System;
using System.IO;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success = 1,
        AuthenticationError = -3,
        BadInputError = -4
    }

    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
    }

    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }
        string Filename { get; }
        string Description { get; }
        TimeSpan TotalTimePlayed { get; }
        DateTime LastModifiedTimestamp { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        internal string description;
        internal TimeSpan? playedTime;

        /// <summary>
        /// This builder has no cover-image setter, unlike the SDK's.
        /// </summary>
        public struct Builder
        {
            string description;
            TimeSpan? playedTime;

            public Builder WithUpdatedDescription(string description)
            {
                this.description = description;
                return this;
            }

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                playedTime = newPlayedTime;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate { description = description, playedTime = playedTime };
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    class SavedGameMetadata : ISavedGameMetadata
    {
        public bool IsOpen { get; internal set; }
        public string Filename { get; internal set; }
        public string Description { get; internal set; }
        public TimeSpan TotalTimePlayed { get; internal set; }
        public DateTime LastModifiedTimestamp { get; internal set; }
    }

    /// <summary>
    /// A single device has no conflicts to resolve. A game not yet written opens as an empty one.
    /// </summary>
    class SavedGameClient : ISavedGameClient
    {
        static string PathOf(string filename)
        {
            return Path.Combine(Application.persistentDataPath, "SavedGames", filename);
        }

        static SavedGameMetadata Load(string filename, bool open)
        {
            SavedGameMetadata metadata = new SavedGameMetadata { Filename = filename, IsOpen = open, Description = string.Empty };
            string path = PathOf(filename);
            if (File.Exists(path + ".meta"))
            {
                string[] lines = File.ReadAllLines(path + ".meta");
                metadata.Description = lines[0];
                metadata.TotalTimePlayed = TimeSpan.FromTicks(long.Parse(lines[1]));
            }
            if (File.Exists(path))
                metadata.LastModifiedTimestamp = File.GetLastWriteTime(path);
            return metadata;
        }

        /// <summary>
        /// source and resolutionStrategy are ignored here, while the SDK uses them to choose the
        /// data and settle conflicts.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            Debug.Log("[PlayGames] SavedGame Open " + filename);
            if (!PlayGamesPlatform.Instance.SignedIn)
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            callback(SavedGameRequestStatus.Success, Load(filename, true));
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            Debug.Log("[PlayGames] SavedGame Read " + (metadata == null ? "" : metadata.Filename));
            if (metadata == null || !metadata.IsOpen)
            {
                completedCallback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            string path = PathOf(metadata.Filename);
            completedCallback(SavedGameRequestStatus.Success, File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
        }

        /// <summary>
        /// Writes the data and the updated metadata; the game is closed afterwards.
        /// </summary>
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            Debug.Log("[PlayGames] SavedGame Commit " + (metadata == null ? "" : metadata.Filename) + " " + (updatedBinaryData == null ? 0 : updatedBinaryData.Length) + " bytes");
            if (metadata == null || !metadata.IsOpen || updatedBinaryData == null)
            {
                callback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            string path = PathOf(metadata.Filename);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, updatedBinaryData);
            string description = updateForMetadata.description ?? metadata.Description;
            TimeSpan played = updateForMetadata.playedTime ?? metadata.TotalTimePlayed;
            // Newlines in the description become spaces so the two-line .meta file can be read
            // back, while the SDK keeps the description as given.
            File.WriteAllLines(path + ".meta", new[] { description.Replace("\n", " "), played.Ticks.ToString() });
            ((SavedGameMetadata)metadata).IsOpen = false;
            callback(SavedGameRequestStatus.Success, Load(metadata.Filename, false));
        }
    }
}
