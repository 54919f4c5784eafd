/*
 * Fetches the pictures of listed issues into gram_data: for each cached index below the given
 * total it requests the URL held as the issue's fourth string, then stores the texture and a
 * prefixed name under that index and writes the bytes under Application.persistentDataPath, or on
 * an error drops the index from both dictionaries. The two public entry points differ only in
 * which collections and name prefix they pass.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class cache_images : MonoBehaviour 
{
	public void cache_myreport_images(int total)
	{
		cache(gram_data.cache_indexes_myreport, total, gram_data.my_issues_dict, gram_data.tex_array_report, gram_data.tex_name_array_report, "/myReports_");
	}

	public void cache_feed_images(int total)
	{
		cache(gram_data.cache_indexes_feed, total, gram_data.other_issues_dict, gram_data.tex_array_feed, gram_data.tex_name_array_feed, "/feeds_");
	}

	void cache(List<int> indexes, int total, Dictionary<int, List<string>> issues, Dictionary<int, Texture2D> textures, Dictionary<int, string> names, string name)
	{
		foreach (int i in indexes)
		{
			// With total 3 and indexes 0, 2, 5, only 0 and 2 are fetched.
			if (i < total)
				StartCoroutine(download_img(new WWW(issues[i][3]), i, textures, names, name + i));
		}
	}

	IEnumerator download_img(WWW www_img, int i, Dictionary<int, Texture2D> textures, Dictionary<int, string> names, string name)
	{
		yield return www_img;

		if (www_img.error == null) 
		{
			Texture2D pic_tex	= new Texture2D(4, 4, TextureFormat.RGB24, false);
			www_img.LoadImageIntoTexture(pic_tex);

			textures[i]	= pic_tex;
			names[i]	= name;
			File.WriteAllBytes(Application.persistentDataPath + name, www_img.bytes);
		}
		else 
		{
			Debug.Log("WWW Error: " + www_img.error);
			textures.Remove(i);
			names.Remove(i);
		}
	}
}
