namespace Ionic.Zlib
{
	internal enum BlockState
	{
		NeedMore = 0,
		BlockDone = 1,
		FinishStarted = 2,
		FinishDone = 3,
	}

	/// <summary>
	/// An enum to specify the direction of transcoding - whether to compress or decompress. 
	/// </summary>
	public enum CompressionMode
	{
		/// <summary>Used to specify that the stream should compress the data.</summary>
		Compress= 0,
		/// <summary>Used to specify that the stream should decompress the data.</summary>
		Decompress= 1,
	}

	/// <summary>
	/// Values 0 to 2 match zlib's strategy constants.
	/// </summary>
	public enum CompressionStrategy
	{
		Default = 0,
		Filtered = 1,
		HuffmanOnly = 2,
	}

	internal enum DeflateFlavor
	{
		Store = 0,
		Fast = 1,
		Slow = 2,
	}

	/// <summary>
	/// Values 0 to 4 match zlib's flush constants in the same order.
	/// </summary>
	public enum FlushType
	{
		None = 0,
		Partial = 1,
		Sync = 2,
		Full = 3,
		Finish = 4,
	}

	internal enum ZlibStreamFlavor
	{
		ZLIB = 1950,
		DEFLATE = 1951,
		GZIP = 1952,
	}
}
