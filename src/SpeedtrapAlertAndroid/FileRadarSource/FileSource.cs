/*
 * Loads a radar source from a file reached through an Android content URI and passes its text on
 * as a download result. GetSourceContent marks communication as active and starts ReadFileStream
 * on a separate task. In FileSource, that task opens the URI, reads plain text or converts a
 * binary OV2 file to comma-separated lines, and raises the download-completed event with the text
 * or the error. CompleteCommunication posts the completion event through the Handler, if one is
 * set, and then clears it. SetFormatFromName selects the parse format from the file extension.
 */
using Android.Content;
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using BraveRia.SpeedtrapAlert.RadarSources;
using BraveRia.SpeedtrapAlert.Communication;

namespace SpeedtrapAlertAndroid.FileRadarSource
{
    /// <summary>
    /// Context must be set before reading, because its ContentResolver opens the file.
    /// </summary>
    public abstract class FileSourceBase : RadarSource
    {
        public Context Context { get; set; }
        public Android.OS.Handler Handler { get; set; }

        public FileSourceBase() : base() { }

        public FileSourceBase(XElement xElement) : base(xElement)
        {
            SourceType = RadarSourceType.FileStorage;
        }

        public bool CancelCommunication()
        {
            // Noting to cancel, reporting success
            return true;
        }

        /// <summary>
        /// Stats and state are updated on the calling thread, while the event is posted to the
        /// Handler. Clearing the Handler afterwards means a second call raises no event until a new
        /// Handler is set.
        /// </summary>
        public void CompleteCommunication(CommunicationStatus status, long size)
        {
            UpdateStats();
            UpdateCommunicationState(false);
            if (Handler != null)
                Handler.Post(() => RaiseCommunicationCompletedEvent(status, size));
            Handler = null;
        }

        protected override string BuildCompleteUrl()
        {
            return SourceUrl;
        }

        /// <summary>
        /// Produces one line per point, as "longitude,latitude" with an optional quoted name. It
        /// returns null when the data is under 5 bytes, starts with a record type of 4 or more, or
        /// has a header whose size field does not match the real length. Parsing stops at the first
        /// unknown or truncated record and returns what it has collected so far.
        /// </summary>
        protected string BinaryOV2toString(Stream stream)
        {
            StringBuilder sb = null;
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                int length = (int)ms.Length;
                if (length < 5)
                    return null;
                ms.Seek(0, SeekOrigin.Begin);
                using (var br = new BinaryReader(ms, Encoding.UTF8))
                {
                    char[] buf = null;
                    int buflen, x, y, i;
                    double fx, fy;
                    byte type = br.ReadByte();
                    int size;
                    // A leading type 1 record is a 21-byte header: the type byte, a size that must
                    // equal the total length, and four 32-bit values that are read and discarded.
                    // Types 0, 2 and 3 instead rewind, so the loop reads that first byte as a
                    // record.
                    if (type == 0x01)
                    {
                        size = br.ReadInt32();
                        if (size != length) return null;
                        if (length < 21) return null;

                        x = br.ReadInt32();
                        y = br.ReadInt32();
                        x = br.ReadInt32();
                        y = br.ReadInt32();
                        length -= 21;
                    }
                    else if (type < 4)
                        ms.Position = 0;
                    else
                        return null;

                    sb = new StringBuilder();

                    // A new NumberFormatInfo has invariant settings, so coordinates are always
                    // written with '.' as the decimal point, whatever the device culture.
                    NumberFormatInfo nfi = new NumberFormatInfo();
                    while (length > 0)
                    {
                        type = br.ReadByte();
                        length--;
                        if (type == 0x00)
                        {
                            if (length < 4) break;

                            // The stored size includes the 1-byte type and the 4-byte size field,
                            // hence the minus 5. A negative result stops parsing, and zero or an
                            // oversized value skips nothing.
                            size = br.ReadInt32() - 5;
                            length -= 4;
                            if (size <= 0 || size > length)
                            {
                                if (size < 0)
                                    break;
                                continue;
                            }
                            ms.Position += size;
                            length -= size;
                        }
                        else if (type == 0x01)
                        {
                            if (length < 20) break;

                            ms.Position += 20;
                            length -= 20;
                        }
                        else if (type == 0x02 || type == 0x03)
                        {
                            if (length < 12) break;

                            // Here the size also counts the two 4-byte coordinates, hence the
                            // minus 13; what remains is the name plus one trailing byte. For
                            // example, a size field of 20 leaves 7 bytes: 6 name bytes, then a
                            // byte that is read and discarded.
                            size = br.ReadInt32() - 13;
                            x = br.ReadInt32();
                            y = br.ReadInt32();
                            length -= 12;

                            // If the name size is out of range, the name is not read, and the
                            // point is still emitted, without a name.
                            if (size <= 0 || size > length)
                            {
                                if (size < 0)
                                    break;
                                buf = null;
                            }
                            else
                            {
                                try
                                {
                                    if (size > 1)
                                    {
                                        // Each byte becomes one char with the same code, so bytes
                                        // are not decoded as UTF-8.
                                        var bb = br.ReadBytes(size - 1);
                                        buflen = bb.Length;
                                        buf = new char[buflen];
                                        for (i = 0; i < buflen; i++)
                                        {
                                            buf[i] = (char)bb[i];
                                        }
                                    }
                                    else
                                        buf = null;
                                }
                                catch
                                {
                                    buf = null;
                                }
                                br.ReadByte();
                                length -= size;
                            }

                            // Coordinates are stored in hundred-thousandths of a degree, so
                            // 1234567 becomes 12.34567. Points outside ±180 longitude or ±90
                            // latitude are dropped.
                            fx = x / 100000.0;
                            fy = y / 100000.0;

                            if (Math.Abs(fx) <= 180 && Math.Abs(fy) <= 90)
                            {
                                sb.Append(fx.ToString(nfi)).Append(",").Append(fy.ToString(nfi));
                                if (buf != null)
                                {
                                    // Type 3 names end at the first NUL; type 2 names use every
                                    // byte that was read.
                                    if (type == 0x03)
                                    {
                                        buflen = Array.IndexOf(buf, '\0');
                                    }
                                    else
                                        buflen = -1;
                                    if (buflen < 0)
                                        buflen = buf.Length;
                                    // Quotes become ″ and backslashes become /, so the name cannot
                                    // end early inside the quotes of the output line.
                                    for (i = 0; i < buflen; i++)
                                    {
                                        switch (buf[i])
                                        {
                                            case '"':
                                                buf[i] = '″';
                                                break;
                                            case '\\':
                                                buf[i] = '/';
                                                break;
                                        }
                                    }
                                    sb.Append(",\"").Append(buf, 0, buflen).Append("\"");
                                }
                                sb.AppendLine();
                            }
                        }
                        else
                            break;
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns true at once. The read itself runs on a separate task and reports its result
        /// only through the download-completed event.
        /// </summary>
        protected override bool GetSourceContent()
        {
            Task.Factory.StartNew(ReadFileStream);
            UpdateStats(0, 0);
            UpdateCommunicationState(true);
            return true;
        }

        protected virtual void ReadFileStream()
        {
        }

        public RadarSourceFormat SetFormatFromName(string name)
        {
            // The extension is taken from the last dot onward and lowercased, so "Cameras.OV2"
            // selects TomtomOv2. A name with no dot, or any other extension, falls back to Igo8,
            // and the result is also stored in DBFormat.
            int i = name.LastIndexOf('.');
            string ext = i >= 0 ? name.Substring(i).ToLower() : null;
            switch (ext)
            {
                case ".ov2":
                    DBFormat = RadarSourceFormat.TomtomOv2;
                    break;
                case ".csv":
                    DBFormat = RadarSourceFormat.GarminCSV;
                    break;
                case ".gpx":
                    DBFormat = RadarSourceFormat.Gpx;
                    break;
                case ".kml":
                    DBFormat = RadarSourceFormat.Kml;
                    break;
                default:
                    DBFormat = RadarSourceFormat.Igo8;
                    break;
            }
            return DBFormat;
        }
    }

    public class FileSource : FileSourceBase
    {
        public FileSource() : base()
        {
            Id = Guid.NewGuid();
            CommClientType = CommunicationClientType.RadarSource;
            SourceType = RadarSourceType.FileStorage;
            DBFormat = RadarSourceFormat.DefinedBySourceType;
            DefaultRadarType = 1;
            ShowProgress = ShowCommunicationProgress.AlwaysIndeterminate;
        }

        public FileSource(XElement xElement) : base(xElement) { }

        protected override void ReadFileStream()
        {
            string txt = null, error = null;
            StreamReader reader = null;
            try
            {
                var url = Android.Net.Uri.Parse(BuildCompleteUrl());
                // Asks the content resolver to keep read and write access to this URI. Any
                // exception here or during the read ends in the catch and is reported as Failed
                // with its message.
                var flags = ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission;
                Context.ContentResolver.TakePersistableUriPermission(url, flags);
                using (var stream = Context.ContentResolver.OpenInputStream(url))
                {
                    // Every format except OV2 is read as text. OV2 data goes through
                    // BinaryOV2toString, and a null result from it also counts as a failure.
                    if (DBFormat != RadarSourceFormat.TomtomOv2)
                    {
                        reader = new StreamReader(stream);
                        txt = reader.ReadToEnd();
                    }
                    else
                        txt = BinaryOV2toString(stream);
                }
            }
            catch (Exception exc)
            {
                error = exc.Message;
                txt = null;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }

            // A null result, whether from an exception or a rejected OV2, is reported as
            // Failed. The error message is set only in that case.
            RaiseDownloadCompletedEvent(new WebClientOperationCompletedEventArgs()
            {
                Cancelled = false,
                Client = null,
                ErrorMessage = txt == null ? error : null,
                Result = txt,
                CompleteStatus = txt == null ? CommunicationStatus.Failed : CommunicationStatus.Success
            });
        }
    }
}
