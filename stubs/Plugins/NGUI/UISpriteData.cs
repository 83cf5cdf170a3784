// Stand-in for NGUI's UISpriteData: a sprite's name and its rect and borders in the atlas (zero here, no art).
public class UISpriteData
{
	public string name = "";
	public int x = 0;
	public int y = 0;
	public int width = 0;
	public int height = 0;
	public int borderLeft = 0;
	public int borderRight = 0;
	public int borderTop = 0;
	public int borderBottom = 0;
}
