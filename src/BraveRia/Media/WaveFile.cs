/*
 * Parses a RIFF WAVE stream into header fields and a raw sample byte array. The BinaryReader
 * constructor and the static Load do the same work. Each reads the fixed header except its
 * data-chunk id and size, marshals it into a WaveFileHeader, and calls ReadDataChunkHeader to fill
 * those two fields before reading the samples. The constructor leaves the reader open, while Load
 * closes it.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace BraveRia.Media
{
	public class WaveFile
	{
		public int ChunkID { get; protected set; }
		public int FileSize { get; protected set; }
		public int RIFFType { get; protected set; }
		public int FmtID { get; protected set; }
		public int FmtSize { get; protected set; }
		public short FmtCode { get; protected set; }
		public short Channels { get; protected set; }
		public int SampleRate { get; protected set; }
		public int FmtAvgBPS { get; protected set; }
		public short FmtBlockAlign { get; protected set; }
		public short BitDepth { get; protected set; }
		public int DataID { get; protected set; }
		public int DataSize { get; protected set; }
		/// <summary>
		/// Bytes per frame are BitDepth*Channels/8, so 16-bit stereo with DataSize 4000 gives
		/// 8*4000/32 = 1000 frames; a zero divisor yields 0 instead of throwing.
		/// </summary>
		public int Frames { get { return BitDepth * Channels == 0 ? 0 : 8 * DataSize / (BitDepth * Channels); } }
		public byte[] Data { get; protected set; }

		public WaveFile()
		{
		}

		public WaveFile(BinaryReader reader)
		{
			int n = Marshal.SizeOf(typeof(WaveFileHeader));	
			// The last 8 header bytes, the data chunk id and size, are left unread because other
			// chunks may precede the data chunk.
			byte[] headerBytes = reader.ReadBytes(n - 8);
			if (headerBytes.Length < n - 8)
				throw new EndOfStreamException();
			// Zero-pads the buffer to the full struct size so marshaling reads only this array;
			// ReadDataChunkHeader overwrites the padded fields.
			Array.Resize(ref headerBytes, n);
			// Pinning keeps the array from moving while its address is used.
			GCHandle pinnedHeader = GCHandle.Alloc(headerBytes, GCHandleType.Pinned);
			WaveFileHeader header = (WaveFileHeader)Marshal.PtrToStructure(pinnedHeader.AddrOfPinnedObject(), typeof(WaveFileHeader));
			pinnedHeader.Free();
			ReadDataChunkHeader(reader, ref header);

			ChunkID = header.ChunkID;
			FileSize = header.FileSize;
			RIFFType = header.RIFFType;
			FmtID = header.FmtID;
			FmtSize = header.FmtSize;
			FmtCode = header.FmtCode;
			Channels = header.Channels;
			SampleRate = header.SampleRate;
			FmtAvgBPS = header.FmtAvgBPS;
			FmtBlockAlign = header.FmtBlockAlign;
			BitDepth = header.BitDepth;
			DataID = header.DataID;
			DataSize = header.DataSize;
			// ReadBytes returns fewer bytes if the stream ends early, so Data can be shorter than
			// DataSize.
			Data = reader.ReadBytes(header.DataSize);
		}

		public static WaveFile Load(Stream stream)
		{
			BinaryReader reader = new BinaryReader(stream);
			int n = Marshal.SizeOf(typeof(WaveFileHeader));	
			byte[] headerBytes = reader.ReadBytes(n - 8);
			if (headerBytes.Length < n - 8)
				throw new EndOfStreamException();
			Array.Resize(ref headerBytes, n);
			GCHandle pinnedHeader = GCHandle.Alloc(headerBytes, GCHandleType.Pinned);
			WaveFileHeader header = (WaveFileHeader)Marshal.PtrToStructure(pinnedHeader.AddrOfPinnedObject(), typeof(WaveFileHeader));
			pinnedHeader.Free();
			ReadDataChunkHeader(reader, ref header);

			byte[] data = reader.ReadBytes(header.DataSize);
			// Closing the reader also closes the caller's stream.
			reader.Close();

			WaveFile file = new WaveFile();
			file.ChunkID = header.ChunkID;
			file.FileSize = header.FileSize;
			file.RIFFType = header.RIFFType;
			file.FmtID = header.FmtID;
			file.FmtSize = header.FmtSize;
			file.FmtCode = header.FmtCode;
			file.Channels = header.Channels;
			file.SampleRate = header.SampleRate;
			file.FmtAvgBPS = header.FmtAvgBPS;
			file.FmtBlockAlign = header.FmtBlockAlign;
			file.BitDepth = header.BitDepth;
			file.DataID = header.DataID;
			file.DataSize = header.DataSize;
			file.Data = data;

			return file;
		}

		// The header's first 36 bytes end with a 16-byte fmt chunk; the rest of a longer fmt chunk, and
		// any chunk before the data chunk, are skipped to the data chunk's id and size.
		static void ReadDataChunkHeader(BinaryReader reader, ref WaveFileHeader header)
		{
			// Chunks are padded to even length: FmtSize 18 skips 2 bytes, FmtSize 17 skips 1 plus
			// a pad byte.
			reader.ReadBytes(header.FmtSize - 16 + (header.FmtSize & 1));
			// A stream with no data chunk ends in EndOfStreamException from ReadInt32.
			while ((header.DataID = reader.ReadInt32()) != 0x61746164) // "data"
			{
				int size = reader.ReadInt32();
				reader.ReadBytes(size + (size & 1));
			}
			header.DataSize = reader.ReadInt32();
		}
	}
}
