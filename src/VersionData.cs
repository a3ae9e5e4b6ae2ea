/// <summary>
/// One entry of the update list: the version number and where its package is downloaded from.
/// </summary>
public class VersionData
{
	public int VersionNumber;
	public string DownloadURLWithoutZipExtension;

	public string DownloadLocation
	{
		get { return this.DownloadURLWithoutZipExtension + ".zip"; }
	}

	public static VersionData Create( int VersionNumber, string DownloadURLWithoutZipExtension )
	{
		VersionData result = new VersionData();
		result.VersionNumber = VersionNumber;
		result.DownloadURLWithoutZipExtension = DownloadURLWithoutZipExtension;
		return result;
	}
}
