/*
 * Drives the app through the scene the start builds, one user job a test, by typing commands,
 * feeding dialog answers and then reading the screen text and the console output. Each test gets
 * its own loopback API server and temporary phone folder, and tests never run in parallel. Console
 * output builds up over a whole test, so SMS codes and alerts are searched in all that was
 * printed. Jobs build on one another in order: sign up, verify, report, then browse.
 */
using System;
using System.Linq;
using System.IO;
using UnityEngine;
using Xunit;

// One test a job, through the scene that the start builds.
public class job_tests : app_test
{
	[Fact]
	public void sign_up_fields_keep_what_is_typed_for_the_next_start()
	{
		// Nothing is sent here; rebuilding the scene must bring back each typed field from
		// storage.
		run("type name Ann\ntype email ann@example.com\ntype mobile 9000000001\ntype password pw\ntype pincode 560001");
		app = scene.build();
		Assert.Equal(new[] { "Ann", "ann@example.com", "9000000001", "pw", "560001" },
			new[] { "name", "email", "mobile", "password", "pincode" }.Select(f => app.fields[f].text));
	}

	[Fact]
	public void register_shows_the_code_panel_and_sends_the_code()
	{
		// sign_up returns the last six-digit code printed for the mobile with its 91 prefix.
		string code = sign_up("Ann");
		Assert.StartsWith("panels: start_panel otp_panel\n", app.screen());
		// Registering stores the API key as 32 lowercase hex characters before the code is
		// verified.
		Assert.Matches("^[0-9a-f]{32}$", PlayerPrefs.GetString("User_ApiKey"));
		Assert.Matches(@"^\d{6}$", code);
	}

	[Fact]
	public void a_kept_api_key_logs_in_at_the_start()
	{
		string code = sign_up("Ann");
		// Before verification a rebuilt scene goes back to the code panel; after it, the kept key
		// logs straight in and shows the user's name.
		app = scene.build();
		Assert.StartsWith("panels: start_panel otp_panel\n", app.screen());
		run("type otp " + code + "\nclick main verify_otp");
		app = scene.build();
		Assert.StartsWith("panels: base_panel report_panel\nuser: Ann", app.screen());
	}

	[Fact]
	public void the_code_is_verified_resent_or_skipped()
	{
		string code = sign_up("Ann");
		run("click main resend_otp");
		// Splitting on the full SMS line gives one more piece than there are matches, so 2 means
		// the resend sent the same code again.
		Assert.Equal(2, output.ToString().Split("SMS to 919000000001: " + code).Length - 1);
		// Skipping opens the base panels while start_panel is still listed.
		Assert.StartsWith("panels: start_panel base_panel report_panel\n", run("click main skip_otp"));
		Assert.StartsWith("panels: start_panel register_panel\n", run("click main back_to_login"));
		// The code stays valid after going back to login, so verifying still reaches the report
		// panel.
		Assert.StartsWith("panels: base_panel report_panel\n", run("type otp " + code + "\nclick main verify_otp"));
	}

	[Fact]
	public void a_picked_photo_is_scaled_for_the_preview()
	{
		sign_up_verified("Ann");
		// The preview keeps the aspect ratio: 640x480 becomes 512x384, and 300x400 becomes
		// 256x341, since 400*256/300 = 341.3.
		Assert.Contains("photo 512x384, photo uploaded on", run("click main select_photo", image(640, 480, true)));
		Assert.Contains("photo 256x341, photo uploaded on", run("click main click_photo", image(300, 400, false)));
		// An empty answer to the picker keeps the photo picked before it.
		Assert.Contains("photo 256x341, photo uploaded on", run("click main select_photo", ""));
	}

	[Fact]
	public void a_report_posts_the_issue_with_its_photo_and_resets_the_form()
	{
		sign_up_verified("Ann");
		string screen = report("Pothole");
		Assert.Contains("Alert: Photo uploaded; your issue is reported", output.ToString());
		// After posting, the title, description and photo are cleared, and the button is enabled
		// again.
		Assert.Contains("report: title \"\", description \"\", photo placeholder, photo uploaded off, report button enabled", screen);
		Assert.Contains("my report: \"Pothole\", \"about Pothole\", Created On : " + DateTime.Now.ToString("yyyy-MM-dd"), run("tab myreports"));
		// A new issue shows no status colour yet, and the card image is the 512x384 preview size.
		Assert.Contains("image 512x384, status white white white, 1 of 1", app.screen());
	}

	[Fact]
	public void my_reports_show_a_card_each_with_next_and_prev_in_range()
	{
		sign_up_verified("Ann");
		report("Pothole");
		report("Broken light", 300, 400);
		Assert.Contains("\"Pothole\", \"about Pothole\"", run("tab myreports"));
		Assert.Contains("image 512x384, status white white white, 1 of 2", app.screen());
		// The second next click on the last of two cards stays at 2 of 2, and below the prev
		// clicks keep it at 1 of 2.
		Assert.Contains("\"Broken light\", \"about Broken light\"", run("click main my_issues_next_btn\nclick main my_issues_next_btn"));
		Assert.Contains("image 256x341, status white white white, 2 of 2", app.screen());
		Assert.Contains("\"Pothole\", \"about Pothole\"", run("click main my_issues_prev_btn\nclick main my_issues_prev_btn"));
		Assert.Contains("image 512x384, status white white white, 1 of 2", app.screen());
	}

	[Fact]
	public void activities_show_other_users_reports()
	{
		sign_up_verified("Bob");
		report("Pothole");
		report("Broken light", 300, 400);
		// A new phone is a fresh folder with no kept key, so Ann signs up as a second user.
		new_phone();
		sign_up_verified("Ann");
		report("Ann's own");
		Assert.Contains("feed: \"Pothole\", \"about Pothole\", Created On : ", run("tab activities"));
		// The feed holds only Bob's two reports; Ann's own one is left out, so two next clicks
		// stop on Bob's second.
		Assert.Contains("feed: \"Broken light\", \"about Broken light\", Created On : ", run("click main other_issues_next_btn\nclick main other_issues_next_btn"));
		Assert.Contains("image 256x341", app.screen());
		Assert.Contains("feed: \"Pothole\"", run("click main other_issues_prev_btn\nclick main other_issues_prev_btn"));
	}

	[Fact]
	public void the_menu_tabs_and_back_key_move_between_screens()
	{
		sign_up_verified("Ann");
		report("Pothole");
		Assert.StartsWith("panels: base_panel myreports_panel\n", run("tab myreports"));
		Assert.StartsWith("panels: base_panel activities_panel\n", run("tab activities"));
		Assert.StartsWith("panels: base_panel report_panel\n", run("tab report"));
		Assert.Contains("menu drawer_open", run("click main more_screen_open"));
		Assert.Contains("menu drawer_close", run("click main more_screen_close"));
		Assert.StartsWith("panels: base_panel report_panel contactus_panel\nuser: Ann, menu drawer_close", run("click main more_screen_open\nclick main contact_us_open"));
		Assert.StartsWith("panels: base_panel report_panel\n", run("back"));
		run("tab myreports\nclick mycard open_fullscreen");
		// Full screen allows landscape, and going back restores plain AutoRotation.
		Assert.Contains("full screen: 512x384\nscreen: AutoRotation, landscape allowed", app.screen());
		Assert.EndsWith("panels: base_panel myreports_panel\n", run("back").Split("user:")[0]);
		Assert.EndsWith("screen: AutoRotation", app.screen());
		// The "No" answer is read by the exit confirmation that back raises on the report panel.
		run("click mycard open_fullscreen\nclick main close_fullscreen\nback", "No");
		Assert.Contains("Confirm: Do you want to exit app ?", output.ToString());
		Assert.False(app.ended);
		run("back", "Yes");
		Assert.True(app.ended);
		// Logging out drops the kept key, so a rebuilt scene starts at the register panel.
		Assert.StartsWith("panels: start_panel register_panel\n", run("click main logout_clicked"));
		app = scene.build();
		Assert.StartsWith("panels: start_panel register_panel\n", app.screen());
	}

	[Fact]
	public void share_and_rate_reach_the_phone_and_the_store()
	{
		// Runs without signing in; share and rate only print the Android intent and the opened
		// URL.
		run("click main share_clicked\nclick main rateApp");
		Assert.Matches(@"startActivity: android.content.Intent setAction\(\S*ACTION_SEND\) setType\(text/plain\) .*EXTRA_TEXT, .*https://play.google.com/store/apps/details\?id=", output.ToString());
		Assert.Contains("Open URL: https://play.google.com/store/apps/details?id=", output.ToString());
	}
}
