/*
 * Stores save data in a Firebase Realtime Database, with each identifier as a child key under the
 * given reference and each value as the formatter's serialized bytes in a Base64 string. Every
 * operation comes as an awaitable Task and as a Unity coroutine. Both forms clear m_IsDone when
 * they start and set it when the Firebase task finishes; the coroutines poll that flag once per
 * frame after a ContinueWith callback sets it. Downloading only fills m_DownloadBuffer and
 * m_DownloadTask, and Load and LoadInto then deserialize that buffer, so a download must finish
 * before loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Firebase.Database;
using System.Threading.Tasks;
using UnityEngine;

namespace BayatGames.SaveGamePro.Networking
{

    /// <summary>
    /// Save Game Firebase.
    /// </summary>
    public class SaveGameFirebase : SaveGameCloud
    {

        #region Variables

        /// <summary>
        /// Parent node: identifiers are stored as its children, and Clear removes the node itself.
        /// </summary>
        protected DatabaseReference m_Reference;
        /// <summary>
        /// Decoded bytes of the last download that found a value; starts empty and keeps its old
        /// contents when a later download finds nothing.
        /// </summary>
        protected byte[] m_DownloadBuffer = new byte[0];
        protected Task m_CurrentTask;
        /// <summary>
        /// Task of the last download, which Load and LoadInto check to see whether a value existed.
        /// </summary>
        protected Task<DataSnapshot> m_DownloadTask;
        /// <summary>
        /// Cleared when an operation starts and set when its Firebase task completes; the coroutine
        /// forms wait on it.
        /// </summary>
        protected bool m_IsDone;

        #endregion

        #region Properties

        public virtual DatabaseReference Reference
        {
            get
            {
                return m_Reference;
            }

            set
            {
                m_Reference = value;
            }
        }

        public virtual byte[] DownloadBuffer
        {
            get
            {
                return m_DownloadBuffer;
            }
        }

        public virtual Task CurrentTask
        {
            get
            {
                return m_CurrentTask;
            }
        }

        public virtual Task<DataSnapshot> DownloadTask
        {
            get
            {
                return m_DownloadTask;
            }
        }

        public virtual bool IsDone
        {
            get
            {
                return m_IsDone;
            }
        }

        #endregion

        #region Constructors

        public SaveGameFirebase( DatabaseReference reference )
        {
            m_Reference = reference;
        }

        #endregion

        #region Methods

        public override async Task SaveAsync( string identifier, object value, SaveGameSettings settings )
        {

            m_IsDone = false;

            string text;
            using( MemoryStream stream = new MemoryStream() )
            {

                settings.Formatter.Serialize( stream, value, settings );

                // The bytes are Base64 encoded so they can be stored as a string value; for
                // example, the bytes 01 02 03 become "AQID".
                text = System.Convert.ToBase64String( stream.ToArray() );
            }

            m_CurrentTask = m_Reference.Child( identifier ).SetValueAsync( text );

            await m_CurrentTask;

            m_IsDone = true;

        }

        public override IEnumerator Save( string identifier, object value, SaveGameSettings settings )
        {

            m_IsDone = false;

            string text;
            using( MemoryStream stream = new MemoryStream() )
            {
                settings.Formatter.Serialize( stream, value, settings );

                text = Convert.ToBase64String( stream.ToArray() );
            }

            // The continuation sets m_IsDone and m_CurrentTask once the write completes, and the
            // loop below yields one frame at a time until then.
            m_Reference.Child( identifier ).SetValueAsync( text ).ContinueWith( HandleTask );

            while( !m_IsDone )
            {
                yield return null;
            }

        }

        public override async Task DownloadAsync( string identifier, SaveGameSettings settings )
        {

            m_IsDone = false;

            m_CurrentTask = m_DownloadTask = m_Reference.Child( identifier ).GetValueAsync();

            await m_DownloadTask;

            m_IsDone = true;

            // If the key holds no value, the buffer is left unchanged, and Load checks Exists
            // again before reading it.
            if( m_DownloadTask.Result.Exists )
            {
                m_DownloadBuffer = System.Convert.FromBase64String( ( string )m_DownloadTask.Result.Value );
            }

        }

        public override IEnumerator Download( string identifier, SaveGameSettings settings )
        {

            m_IsDone = false;

            // GetValueAsync returns Task<DataSnapshot>, so the snapshot overload of HandleTask
            // runs as the continuation and stores the task in m_DownloadTask for the check below.
            m_Reference.Child( identifier ).GetValueAsync().ContinueWith( HandleTask );

            while( !m_IsDone )
            {
                yield return null;
            }

            if( m_DownloadTask.Result.Exists )
            {
                m_DownloadBuffer = System.Convert.FromBase64String( ( string )m_DownloadTask.Result.Value );
            }

        }

        public override object Load( Type type, object defaultValue, SaveGameSettings settings )
        {

            object value = null;

            // With no prior download, m_DownloadTask is null and the default is returned; a null
            // result from the formatter also falls back to the default.
            if( m_DownloadTask != null && m_DownloadTask.Result.Exists )
            {

                using( MemoryStream stream = new MemoryStream( m_DownloadBuffer ) )
                {

                    value = settings.Formatter.Deserialize( stream, type, settings );

                }

            }

            if( value == null )
            {
                value = defaultValue;
            }

            return value;

        }

        public override void LoadInto( object value, SaveGameSettings settings )
        {

            // The target is left untouched when no download has run or the key held no value.
            if( m_DownloadTask != null && m_DownloadTask.Result.Exists )
            {

                using( MemoryStream stream = new MemoryStream( m_DownloadBuffer ) )
                {

                    settings.Formatter.DeserializeInto( stream, value, settings );

                }

            }

        }

        public override async Task DeleteAsync( string identifier, SaveGameSettings settings )
        {

            m_IsDone = false;

            m_CurrentTask = m_Reference.Child( identifier ).RemoveValueAsync();

            await m_CurrentTask;

            m_IsDone = true;

        }

        public override IEnumerator Delete( string identifier, SaveGameSettings settings )
        {

            m_IsDone = false;

            m_Reference.Child( identifier ).RemoveValueAsync().ContinueWith( HandleTask );

            while( !m_IsDone )
            {
                yield return null;
            }

        }

        public override async Task ClearAsync( SaveGameSettings settings )
        {

            m_IsDone = false;

            // Removing the reference itself deletes every identifier stored under it.
            m_CurrentTask = m_Reference.RemoveValueAsync();

            await m_CurrentTask;

            m_IsDone = true;

        }

        public override IEnumerator Clear( SaveGameSettings settings )
        {

            m_IsDone = false;

            m_Reference.RemoveValueAsync().ContinueWith( HandleTask );

            while( !m_IsDone )
            {
                yield return null;
            }

        }

        /// <summary>
        /// Runs as the continuation of a read: the base overload marks the operation done, and then
        /// the task is kept so its snapshot can be read.
        /// </summary>
        protected virtual void HandleTask( Task<DataSnapshot> task )
        {
            HandleTask( ( Task )task );
            m_DownloadTask = task;
        }

        protected virtual void HandleTask( Task task )
        {
            m_IsDone = true;
            m_CurrentTask = task;
        }

        #endregion

    }

}
