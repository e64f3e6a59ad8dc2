// A resource entry of a reply's "resource" table: the file (icon/sprite name) of an id.
public class CommonRes
{
	public string res_filename;
}
