/*
 * Fills a card with one of the user's own issues, all read from the static gram_data:
 * my_issues_dict holds each issue's text fields, tex_array_report and tex_name_array_report hold
 * cached images, and my_issue_num with my_issue_tol drive the "n of m" counter. update_card first
 * puts back the default texture, then fills the text, swaps in a cached image if one exists and
 * colours three status markers. reset_card clears everything and sets the shared index to zero.
 * open_fullscreen reads that same shared index rather than the number last passed to update_card,
 * so the caller must keep the two in step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class update_my_issue_card : MonoBehaviour 
{
	public Image	issue_image;
	public Image	approved_img;
	public Image	action_img;
	public Image	solved_img;

	public Text	issue_title;
	public Text	issue_description;
	public Text	created_on;

	int		issue_id;
	int		status;
	string 	image_url;

	public Color	white;
	public Color	blue;
	public Color	yellow;
	public Color	green;

	public Text	card_count;

	public Texture2D tex;
	public GameObject	fullscreen_panel;

	void Start()
	{
		Debug.Log(Application.persistentDataPath);

		// The counter is 1-based, so index 0 of 5 reads "1 of 5". When the total is 0, the index
		// is printed unshifted.
		if (gram_data.my_issue_tol>0)
			card_count.text	= (gram_data.my_issue_num+1)+" of "+gram_data.my_issue_tol;
		else
			card_count.text	= gram_data.my_issue_num+" of "+gram_data.my_issue_tol;
	}
	
	public void reset_card()
	{
		// Sprite.Create makes a new Sprite on each call, so the previous one is destroyed first to
		// keep sprites from piling up.
		Destroy(issue_image.overrideSprite);
		issue_image.overrideSprite	= Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height),new Vector2(0.5f, 0.5f));
		issue_title.text			= string.Empty;
		issue_description.text		= string.Empty;
		created_on.text				= "Created On : ";
		card_count.text				= "0 of 0";
		// Resets the shared index that the counter and open_fullscreen read.
		gram_data.my_issue_num		= 0;

		approved_img.color	= white;
		action_img.color	= white;
		solved_img.color	= white;
	}

	public void update_card(int issue_num)
	{
		Destroy(issue_image.overrideSprite);
		issue_image.overrideSprite	= Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));

		// With no issues, only the counter changes and the default image stays. The dictionary is
		// not read.
		if (gram_data.my_issue_tol==0) 
		{
			card_count.text				= gram_data.my_issue_num+" of "+gram_data.my_issue_tol;
			return;
		}

		card_count.text				= (gram_data.my_issue_num+1)+" of "+gram_data.my_issue_tol;

		// Row layout is 0 id, 1 title, 2 description, 3 image URL, 4 creation date and 5 status.
		// int.Parse throws if entry 0 or 5 is not an integer.
		List<string> specificIssueInfo	= gram_data.my_issues_dict[issue_num];

		issue_id					= int.Parse(specificIssueInfo[0]);
		issue_title.text			= specificIssueInfo[1];
		issue_description.text		= specificIssueInfo[2];
		image_url					= specificIssueInfo[3];
		created_on.text				= "Created On : "+specificIssueInfo[4];
		status						= int.Parse(specificIssueInfo[5]);

		// The name map is searched by value for "/myReports_" plus the number, and the texture is
		// then taken by that number as its key.
		if (gram_data.tex_name_array_report.ContainsValue("/myReports_"+issue_num)) 
		{
			Texture2D ntex					= gram_data.tex_array_report[issue_num];

			Destroy(issue_image.overrideSprite);
			issue_image.overrideSprite		= Sprite.Create(ntex, new Rect(0, 0, ntex.width, ntex.height),new Vector2(0.5f, 0.5f));
		}

		// The markers light up cumulatively. For example, status 2 gives blue, yellow, white. Any
		// value outside 0 to 3 leaves the colours from the previous call.
		if (status==0) 
		{
			approved_img.color	= white;
			action_img.color	= white;
			solved_img.color	= white;
		}
		else if (status == 1) 
		{
			approved_img.color	= blue;
			action_img.color	= white;
			solved_img.color	= white;
		}
		else if (status == 2) 
		{
			approved_img.color	= blue;
			action_img.color	= yellow;
			solved_img.color	= white;
		}
		else if (status == 3) 
		{
			approved_img.color	= blue;
			action_img.color	= yellow;
			solved_img.color	= green;
		}
	}

	/// <summary>
	/// Waits for the request to finish, then checks reachability before the request error. On
	/// success, LoadImageIntoTexture resizes the small 4x4 texture to the downloaded image.
	/// </summary>
	IEnumerator download_img(WWW www_img)
	{
		Handheld.StartActivityIndicator();

		yield return www_img;

		Handheld.StopActivityIndicator();

		if (Application.internetReachability!=NetworkReachability.NotReachable) 
		{
			if (www_img.error == null) 
			{
				Texture2D pic_tex	= new Texture2D(4, 4, TextureFormat.RGB24, false);
				www_img.LoadImageIntoTexture(pic_tex);

				issue_image.overrideSprite	= Sprite.Create(pic_tex, new Rect(0, 0, pic_tex.width, pic_tex.height), new Vector2(0.5f, 0.5f));
			}
			else 
			{
				Debug.Log("WWW Error: " + www_img.error);
				NativeToolkit.ShowAlert(" ", "Error in downloading image.", null , "Ok");
			}
		}
		else 
		{
			Debug.Log("No internet connectivity found..");
			NativeToolkit.ShowAlert(" ", "No internet connectivity found..", null , "Ok");
		}
	}

	public void open_fullscreen()
	{
		fullscreen_panel.SetActive(true);
		fullscreen_image_script _fullscreen_image_script	= FindObjectOfType<fullscreen_image_script>();
		// Falls back to the default tex when no image is cached for the current index.
		_fullscreen_image_script.open_fullscreen(gram_data.tex_array_report.ContainsKey(gram_data.my_issue_num) ? gram_data.tex_array_report[gram_data.my_issue_num] : tex);
	}
}
