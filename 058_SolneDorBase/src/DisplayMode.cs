namespace SolneDor.Base
{
	public enum DisplayMode
	{
		Unknown,
		Live,
		Archive,
		Report,
		Configuration,
		Generic,
		LPR,
		ExportDesigner
	}
}
