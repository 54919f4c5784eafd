/*
 * Checks the refusals and guards behind the jobs: server rejections turned into alerts, report
 * checks that stop a post, empty lists and the cap on the feed's image cache. One test skips the
 * server and sets the static issue data directly before redrawing a card.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules and error paths that the jobs rest on.
public class rule_tests : app_test
{
	[Fact]
	public void refusals_are_shown_to_the_user()
	{
		string code = sign_up("Ann");
		run("click main register");
		Assert.Contains("Alert: Sorry, this email is already registered", output.ToString());
		// The code 000000 is never the sent one here, so verification is refused.
		run("type otp 000000\nclick main verify_otp");
		Assert.Contains("Alert: Sorry, the verification code is wrong", output.ToString());
		Assert.StartsWith("panels: start_panel register_panel\n", run("type password wrong\nclick main login"));
		Assert.Contains("Alert: Login failed. Incorrect credentials", output.ToString());
		// With the name cleared and a new email, the server refuses the sign-up and the app shows
		// the generic alert.
		run("type name\ntype email bob@example.com\nclick main register");
		Assert.Contains("Alert: Error in registering. Try again..", output.ToString());
	}

	[Fact]
	public void a_report_needs_gps_a_photo_and_a_title()
	{
		sign_up_verified("Ann");
		// The GPS check comes first, so it is turned back on before the photo and title checks can
		// be reached.
		Input.location.isEnabledByUser = false;
		run("click main report");
		Assert.Contains("Alert: Please enable your GPS location in phone settings.", output.ToString());
		Input.location.isEnabledByUser = true;
		run("type title Pothole\nclick main report");
		Assert.Contains("Alert: Please upload photo. We will get your location automatically.", output.ToString());
		// The photo is kept while the title is blanked, so only the title check fails, and the
		// form keeps the photo and the enabled button.
		string screen = run("click main select_photo\ntype title\nclick main report", image(64, 48, true));
		Assert.Contains("Alert: Please upload a pic and fill the issue title and short description.", output.ToString());
		Assert.Contains("photo uploaded on, report button enabled", screen);
		// None of the refused reports was posted.
		Assert.Contains(", 0 of 0", run("tab myreports"));
	}

	[Fact]
	public void empty_lists_say_so()
	{
		sign_up_verified("Ann");
		Assert.Contains("my report: \"\", \"\", Created On : , image placeholder, status white white white, 0 of 0", run("tab myreports"));
		Assert.Contains("Alert: You have not reported any issues yet.", output.ToString());
		run("tab activities");
		Assert.Contains("Alert: No activity feeds available..", output.ToString());
	}

	[Fact]
	public void the_card_colours_follow_the_status()
	{
		// Setting the count to 1 puts card 0 in range; index 5 of the row holds the status, from 0
		// to 3.
		gram_data.my_issue_tol = 1;
		string[] colours = new string[4];
		for (int status = 0; status < 4; status++)
		{
			gram_data.my_issues_dict[0] = new List<string> { "1", "t", "d", "", "2026-01-01 00:00:00", status.ToString(), "none", "none" };
			app.my_card.update_card(0);
			colours[status] = string.Join(" ", new[] { app.my_card.approved_img, app.my_card.action_img, app.my_card.solved_img }.Select(i => scene.colour(i.color)));
		}
		// Each status step lights one more marker: approved blue, action yellow, solved green.
		Assert.Equal(new[] { "white white white", "blue white white", "blue yellow white", "blue yellow green" }, colours);
	}

	[Fact]
	public void the_feed_caches_at_most_20_images()
	{
		sign_up_verified("Bob");
		// 21 tiny reports, one more than the feed caches.
		for (int i = 0; i < 21; i++)
			report("issue" + i, 8, 6);
		new_phone();
		sign_up_verified("Ann");
		run("tab activities");
		Assert.Equal(20, Directory.GetFiles(Application.persistentDataPath, "feeds_*").Length);
		// Twenty next clicks reach the 21st report, issue20, whose image was never cached, so the
		// card and full screen show placeholders.
		Assert.Contains("feed: \"issue20\", \"about issue20\", Created On : ", run(string.Join("\n", Enumerable.Repeat("click main other_issues_next_btn", 20))));
		Assert.Contains("image placeholder", app.screen());
		Assert.Contains("full screen: placeholder", run("click feedcard open_fullscreen"));
	}
}
