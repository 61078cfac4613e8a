namespace BraveRia.Media
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Explicit offsets lay this struct over the 44-byte canonical WAV header, so field order and
	/// widths must not change.
	/// </summary>
	[StructLayout( LayoutKind.Explicit )]
	public struct WaveFileHeader
	{
		[FieldOffset(0)]
		public int ChunkID;

		[FieldOffset(4)]
		public int FileSize;

		[FieldOffset(8)]
		public int RIFFType;

		[FieldOffset(12)]
		public int FmtID;

		[FieldOffset(16)]
		public int FmtSize;

		[FieldOffset(20)]
		public short FmtCode;

		[FieldOffset(22)]
		public short Channels;

		[FieldOffset(24)]
		public int SampleRate;

		[FieldOffset(28)]
		public int FmtAvgBPS;

		[FieldOffset(32)]
		public short FmtBlockAlign;

		[FieldOffset(34)]
		public short BitDepth;

		/// <summary>
		/// In a canonical file the data chunk begins right after this header, at byte 44.
		/// </summary>
		[FieldOffset(36)]
		public int DataID;

		[FieldOffset(40)]
		public int DataSize;
	}
}
