using UnityEngine;
using UnityEngine.UI;

public class fullscreen_image_script : MonoBehaviour 
{
	public Image	fullscreen_image;

	public void open_fullscreen(Texture2D tex)
	{
		fullscreen_image.sprite	= Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));

		//Let the image turn with the phone; main_script.close_fullscreen sets it back
		Screen.orientation					= ScreenOrientation.AutoRotation;
		Screen.autorotateToLandscapeLeft	= true;
		Screen.autorotateToLandscapeRight	= true;
	}
}
