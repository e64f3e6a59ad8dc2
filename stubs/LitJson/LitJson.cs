// Stand-in for LitJson (the plain LitJson namespace used by 002_part): hands on to Newtonsoft.Json through the
// NvLitJson stand-in beside this file, with the same rules.
namespace LitJson
{
	public class JsonMapper
	{
		public static T ToObject<T>(string json)
		{
			return NvLitJson.JsonMapper.ToObject<T>(json);
		}
	}
}
