/*
 * Holds the settings of one search button as public fields. Clone creates a new instance and fills
 * it through CopyTo, which assigns each field in turn. A field added later must also be copied
 * there, or Clone will leave it at its default.
 */
using NetworkUtils;

public class FormingSearchButton
{
    public int event_id;
    public int step;
    public int location;
    public int gacha_type;
    public int new_gacha_flag;
    public int price;
    public int base_price;
    public double discount_rate;
    public int consec_num;
    public string description;
    public string bgimage;

    public FormingSearchButton()
    { }

    public FormingSearchButton Clone()
    {
        FormingSearchButton ret = new FormingSearchButton();
        CopyTo(ret);
        return ret;
    }

    public void CopyTo(FormingSearchButton button)
    {
        button.event_id = event_id;
        button.step = step;
        button.location = location;
        button.gacha_type = gacha_type;
        button.new_gacha_flag = new_gacha_flag;
        button.price = price;
        button.base_price = base_price;
        button.discount_rate = discount_rate;
        button.consec_num = consec_num;
        button.description = description;
        button.bgimage = bgimage;
    }
}
