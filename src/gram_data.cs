/*
 * Every field is static, so the scripts share these collections through the class alone; the
 * texture and name dictionaries are keyed by the same index as the issue dictionaries and the
 * cache index lists, as cache_images reads and writes them.
 */
using System.Collections.Generic;
using UnityEngine;

// The state the scripts share: the issue lists, their counts, the card shown, and the cached images.
public class gram_data
{
	public static int	my_issue_num;
	public static int	my_issue_tol;
	public static int	other_issue_num;
	public static int	other_issue_tol;

	/// <summary>
	/// cache_images takes element 3 of an issue's list as its image URL.
	/// </summary>
	public static Dictionary<int, List<string>>	my_issues_dict		= new Dictionary<int, List<string>>();
	public static Dictionary<int, List<string>>	other_issues_dict	= new Dictionary<int, List<string>>();

	public static List<int>	cache_indexes_myreport	= new List<int>();
	public static List<int>	cache_indexes_feed		= new List<int>();

	public static Dictionary<int, Texture2D>	tex_array_report	= new Dictionary<int, Texture2D>();
	public static Dictionary<int, Texture2D>	tex_array_feed		= new Dictionary<int, Texture2D>();
	public static Dictionary<int, string>		tex_name_array_report	= new Dictionary<int, string>();
	public static Dictionary<int, string>		tex_name_array_feed		= new Dictionary<int, string>();
}
