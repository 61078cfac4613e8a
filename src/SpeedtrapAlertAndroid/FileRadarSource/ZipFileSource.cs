/*
 * Reads one named entry from a zip archive that is reached through an Android content URI, and
 * reports the entry's text through the download-completed event. ReadFileStream opens the archive
 * lazily through OpenZipArchive when none is open. It then finds the entry whose full name matches
 * Path, and reads it either as plain text or through BinaryOV2toString for the TomtomOv2 format.
 * The stream, the archive and the filtered entry list are shared state: OpenZipArchive fills them,
 * and Close releases and nulls them. Every path through ReadFileStream ends with the archive
 * closed, so each read reopens it from the URI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.Content;
using Android.Net;
using BraveRia.Base;
using BraveRia.SpeedtrapAlert;
using BraveRia.SpeedtrapAlert.Communication;
using BraveRia.SpeedtrapAlert.RadarSources;

namespace SpeedtrapAlertAndroid.FileRadarSource
{
    public class ZipFileSource: FileSourceBase, IDisposable
    {
        protected bool IsDisposed;
        public Stream InputStream { get; protected set; }
        public ZipArchive Zip { get; protected set; }
        public List<ZipArchiveEntry> ZipEntries { get; protected set; }

        /// <summary>
        /// A new source gets a fresh random Id and fixed defaults, while the XElement constructor
        /// takes its settings from the base class and only overrides the source type.
        /// </summary>
        public ZipFileSource()
        {
            this.Id = Guid.NewGuid();
            this.CommClientType = CommunicationClientType.RadarSource;
            this.SourceType = RadarSourceType.FileStorageZip;
            this.DBFormat = RadarSourceFormat.DefinedBySourceType;
            this.DefaultRadarType = 1;
            this.ShowProgress = ShowCommunicationProgress.AlwaysIndeterminate;
        }

        public ZipFileSource(XElement xElement) : base(xElement)
        {
            this.SourceType = RadarSourceType.FileStorageZip;
        }

        protected bool OpenZipArchive(Context context)
        {
            try
            {
                // Releases any previously opened stream and archive before reopening, so repeated
                // calls do not leave earlier handles open.
                Close();
                var uri = Android.Net.Uri.Parse(this.BuildCompleteUrl());
                // If the persistable grant cannot be taken, the exception lands in the catch and
                // the method returns false.
                context.ContentResolver.TakePersistableUriPermission(uri, ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
                InputStream = context.ContentResolver.OpenInputStream(uri);
                Zip = new ZipArchive(InputStream);
                ZipEntries = new List<ZipArchiveEntry>(Zip.Entries);
                // Drops directory-style and empty entries, so a zero-length entry such as "data/"
                // can never be matched by ReadFileStream.
                ZipEntries.RemoveAll(z => z.Length <= 0 || string.IsNullOrEmpty(z.FullName));
                return true;
            }
            catch (Exception e)
            {
                // Leaves all three properties null after a failure, so a later ReadFileStream sees
                // Zip == null and tries to open the archive again.
                Close();
                return false;
            }
        }

        /// <summary>
        /// The token only stops the work from starting; once OpenZipArchive is running it is not
        /// interrupted.
        /// </summary>
        public Task<bool> OpenZipArchiveAsync(Context context, CancellationToken token)
        {
            return Task.Run<bool>(() =>
            {
                return OpenZipArchive(context);
            }, token);
        }

        protected override void ReadFileStream()
        {
            if (Zip == null)
            {
                if (!OpenZipArchive(this.Context))
                {
                    RaiseDownloadCompletedEvent(new WebClientOperationCompletedEventArgs
                    {
                        Cancelled = false,
                        Client = null,
                        ErrorMessage = "Failed to open archive.",
                        Result = null,
                        CompleteStatus = CommunicationStatus.Failed
                    });
                    return;
                }
            }
            // The comparison ignores case, so a Path of "radars/de.csv" matches an entry named
            // "Radars/DE.csv".
            var entry = this.ZipEntries.Find(z => string.Compare(z.FullName, this.Path, true) == 0);
            if (entry == null)
            {
                RaiseDownloadCompletedEvent(new WebClientOperationCompletedEventArgs
                {
                    Cancelled = false,
                    Client = null,
                    ErrorMessage = "File not found.",
                    Result = null,
                    CompleteStatus = CommunicationStatus.Failed
                });
                Close();
                return;
            }
            string readText = null;
            string errMsg = null;
            StreamReader sr = null;
            try
            {
                using (var stream = entry.Open())
                {
                    // Every format except TomtomOv2 is read as text with the reader's default
                    // encoding detection, while TomtomOv2 is converted from binary.
                    if (this.DBFormat != RadarSourceFormat.TomtomOv2)
                    {
                        sr = new StreamReader(stream);
                        readText = sr.ReadToEnd();
                    }
                    else
                    {
                        readText = this.BinaryOV2toString(stream);
                    }
                }
            }
            catch (Exception e)
            {
                errMsg = e.Message;
                readText = null;
            }
            finally
            {
                if (sr != null)
                    sr.Close();
                // Closing here means the archive is released whether the read succeeded or threw.
                Close();
            }
            // Success is decided only by whether text was produced, and the error message is
            // reported only on failure.
            RaiseDownloadCompletedEvent(new WebClientOperationCompletedEventArgs
            {
                Cancelled = false,
                Client = null,
                ErrorMessage = readText == null ? errMsg : null,
                Result = readText,
                CompleteStatus = readText == null ? CommunicationStatus.Failed : CommunicationStatus.Success
            });
        }

        /// <summary>
        /// Each member is null-checked and then nulled, so calling Close repeatedly or on a
        /// never-opened source does nothing.
        /// </summary>
        public void Close()
        {
            if (ZipEntries != null)
            {
                ZipEntries.Clear();
                ZipEntries = null;
            }
            if (Zip != null)
            {
                Zip.Dispose();
                Zip = null;
            }
            if (InputStream != null)
            {
                InputStream.Close();
                InputStream = null;
            }
        }

        ~ZipFileSource()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both the finalizer and Dispose end up here, and the flag limits Close to the first call.
        /// </summary>
        protected virtual void Dispose(bool beingDisposed)
        {
            if (!IsDisposed)
            {
                Close();
            }
            IsDisposed = true;
        }
    }
}
