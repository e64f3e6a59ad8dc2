// Where to download the client (NvGlobalFunc.GetDownLoadURL takes the Android address).
public class DownLoadURL
{
	public string android;
}
