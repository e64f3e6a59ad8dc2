// Name and description of an id (character, item, quest, region …) as a reply's "dict" gives them.
public class DictItem
{
	public string name;
	public string description;
}
