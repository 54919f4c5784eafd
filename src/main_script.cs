/*
 * Drives a Unity mobile client for reporting issues: it signs a user up or in against a web API,
 * verifies the mobile number with a one-time code sent by SMS, lets the user attach a camera or
 * gallery photo, submits a report with GPS coordinates, and pages through the user's own reports
 * and other users' reports. Most network calls follow one shape: a public method builds a WWW
 * request and starts a coroutine. That coroutine waits for the request, checks reachability and
 * errors, parses the JSON reply with MiniJSON, then switches panels or shows a native alert.
 * Credentials and the API key live in PlayerPrefs and are shared between calls, while report
 * lists, totals and paging positions live in the static gram_data, which the card and
 * image-caching components also use. Panel fields are filled only once Start has run, and every
 * button handler switches panels through them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using System.IO;




/// <summary>
/// Single scene controller: public fields are UI references assigned in the Inspector, private
/// panel fields are looked up by tag when the scene starts.
/// </summary>
public class main_script : MonoBehaviour {

    /// <summary>
    /// Filled by initialize_objects; every panel switch in this class assumes they are already set.
    /// </summary>
    GameObject start_panel, register_panel, base_panel, otp_panel, report_panel, confirm_panel, myreports_panel, activities_panel, options_panel, contactus_panel;
    public GameObject fullscreen_panel;
    public Toggle report_toggle, myreports_toggle, activities_toggle;
    public Image upload_pic;
    /// <summary>
    /// Default placeholder image put back into upload_pic whenever the report form is cleared: on
    /// logout, on confirm, and after a successful upload.
    /// </summary>
    public Texture2D tex;
    public InputField title, description, otp_val;
    public Text user_name;
    public Button report_btn;
    /// <summary>
    /// Used as a flag as well as a visual. It turns on once a photo has been resized and encoded,
    /// report() refuses to submit while it is off, and it is turned off whenever the form is reset.
    /// </summary>
    public Toggle pic_uploaded;
    /// <summary>
    /// Shown only while UploadFile waits for the image upload.
    /// </summary>
    public GameObject wait_obj;
    string imagePath = string.Empty;
    /// <summary>
    /// PNG of the last picked or shot photo, written by ImagePicked or CameraShotComplete and read
    /// by UploadFile. Form resets do not clear it, so it keeps the old image until a new one is
    /// chosen; pic_uploaded being off is what stops it being sent again.
    /// </summary>
    byte[] bytes;
    /// <summary>
    /// Code from the latest register or login reply; send_sms and resend_otp put this value into
    /// the SMS text, so it must be set before either runs.
    /// </summary>
    string otp;

    /// <summary>
    /// Snapshots of the previous fetch of gram_data.my_issues_dict and other_issues_dict, kept only
    /// so the next fetch can tell which indexes have a new image URL or key slot.
    /// </summary>
    Dictionary<int, List<string>> temp_dict_reports = new Dictionary<int, List<string>>();
    Dictionary<int, List<string>> temp_dict_feeds = new Dictionary<int, List<string>>();

    



    /// <summary>
    /// Resets the paging indexes, fills the panel references, then chooses the first screen. With a
    /// stored API key it shows the report screen at once and logs in again; WaitForAutoLogin later
    /// moves back to registration or to OTP entry if the reply calls for it.
    /// </summary>
    void Start () {

        pic_uploaded.isOn = false;
        wait_obj.SetActive(false);
        // Starts native location tracking at launch; report() starts it again before reading
        // latitude and longitude.
        NativeToolkit.StartLocation();
        NativeToolkit.GetCountryCode();

        gram_data.my_issue_num = 0;
        gram_data.other_issue_num = 0;

        // Must run before the HasKey branch below, which switches panels through the fields this
        // call fills.
        initialize_objects();

        //If api key is present, then do auto login
        if (PlayerPrefs.HasKey("User_ApiKey"))
        {
            start_panel.SetActive(false);
            register_panel.SetActive(false);
            otp_panel.SetActive(false);
            base_panel.SetActive(true);
            report_panel.SetActive(true);


            login();   //do auto login
        }



    }

    /// <summary>
    /// Unity's FindGameObjectWithTag returns only active objects, so every tagged panel must be
    /// active in the scene when this runs. The method then deactivates all but the start and
    /// register panels. It is called once, from Start, and the fields keep their references
    /// afterwards even while a panel is inactive.
    /// </summary>
    void initialize_objects()
    {

        // The report tab is selected on launch, matching report_panel as the content shown once
        // base_panel opens.
        report_toggle.isOn = true;
        myreports_toggle.isOn = false;
        activities_toggle.isOn = false;


        start_panel = GameObject.FindGameObjectWithTag("start_panel");
        register_panel = GameObject.FindGameObjectWithTag("register_panel");
        base_panel = GameObject.FindGameObjectWithTag("base_panel");
        otp_panel = GameObject.FindGameObjectWithTag("otp_panel");
        report_panel = GameObject.FindGameObjectWithTag("report_panel");
        confirm_panel = GameObject.FindGameObjectWithTag("confirm_panel");
        myreports_panel = GameObject.FindGameObjectWithTag("myreports_panel");
        activities_panel = GameObject.FindGameObjectWithTag("activities_panel");
        options_panel = GameObject.FindGameObjectWithTag("options_panel");
        contactus_panel = GameObject.FindGameObjectWithTag("contactus_panel");


        start_panel.SetActive(true);
        register_panel.SetActive(true);
        base_panel.SetActive(false);
        otp_panel.SetActive(false);
        report_panel.SetActive(false);
        confirm_panel.SetActive(false);
        myreports_panel.SetActive(false);
        activities_panel.SetActive(false);
        contactus_panel.SetActive(false);

        // Puts the options drawer Animator straight into its drawer_close state at launch; the
        // state name must exist in that Animator controller.
        options_panel.GetComponent<Animator>().Play("drawer_close");

    }


    /// <summary>
    /// Handlers are attached on enable and detached on disable as a pair, so re-enabling the object
    /// never registers the same handler twice and a disabled controller receives no picked image.
    /// </summary>
    void OnEnable()
    {
        //Subscribe the native toolkit events
        NativeToolkit.OnImagePicked += ImagePicked;
        NativeToolkit.OnCameraShotComplete += CameraShotComplete;


    }
    void OnDisable()
    {
        //UnSubscribe the native toolkit events
        NativeToolkit.OnImagePicked -= ImagePicked;
        NativeToolkit.OnCameraShotComplete -= CameraShotComplete;


    }

    /// <summary>
    /// Acts only when the toggle is on, so the event fired when this tab is switched off does
    /// nothing. Each of the three tab handlers shows its own panel and hides the other two.
    /// </summary>
    public void report_screen_openclose()
    {

        if (report_toggle.isOn)
        {
            report_panel.SetActive(true);
            myreports_panel.SetActive(false);
            activities_panel.SetActive(false);

        }

    }

    /// <summary>
    /// The user's reports are fetched again every time this tab opens; WaitForUserIssues then
    /// rebuilds the list and moves the card back to the first report.
    /// </summary>
    public void myreports_screen_openclose()
    {

        if (myreports_toggle.isOn)
        {
            report_panel.SetActive(false);
            myreports_panel.SetActive(true);
            activities_panel.SetActive(false);

            get_all_user_issues();

        }

    }

    /// <summary>
    /// Feed entries are fetched again every time this tab opens; WaitForOtherIssues then rebuilds
    /// the list and moves the card back to the first entry.
    /// </summary>
    public void activities_screen_openclose()
    {

        if (activities_toggle.isOn)
        {
            report_panel.SetActive(false);
            myreports_panel.SetActive(false);
            activities_panel.SetActive(true);

            get_all_other_issues();

        }

    }

    /// <summary>
    /// Opening and closing the drawer are plain Animator state changes on options_panel, with no
    /// other state kept here.
    /// </summary>
    public void more_screen_open()
    {
        options_panel.GetComponent<Animator>().Play("drawer_open");

    }

    public void more_screen_close()
    {
        options_panel.GetComponent<Animator>().Play("drawer_close");

    }



    //Register user
    public void register()
    {

        // Posts the name, email, mobile number and password saved in PlayerPrefs by the sign-up
        // form. A missing key yields an empty string for each of them, since GetString without a
        // default also returns empty.
        string url = "http://www.issue-reports.example/GRAM/v1/register";

        string name = PlayerPrefs.GetString("User_Name", string.Empty);
        string email = PlayerPrefs.GetString("User_Email", string.Empty);
        string mobile = PlayerPrefs.GetString("User_Mobile");
        string password = PlayerPrefs.GetString("User_Password", string.Empty);


        WWWForm www_Form = new WWWForm();
        www_Form.AddField("name", name);
        www_Form.AddField("email", email);
        www_Form.AddField("mobile", mobile);
        www_Form.AddField("password", password);

        // Passing a WWWForm makes this a POST; the request starts at once and the coroutine only
        // waits for it to finish.
        WWW www = new WWW(url, www_Form);
        StartCoroutine(WaitForRegister(www));
    }
    /// <summary>
    /// The reply's error field is compared with "False", the text form of a C# false boolean. Any
    /// other value is treated as a rejection, and the server's message is shown.
    /// </summary>
    IEnumerator WaitForRegister(WWW www)
    {
        yield return www;



        // Reachability is checked only after the request has finished, so when the device is
        // offline the connectivity alert replaces the request error.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // check for errors
            if (www.error == null)
            {
                Debug.Log("WWW Ok!");

                string response = www.text;

                //save api key to local prefs After parsing as JSON.
                var search = Json.Deserialize(response) as IDictionary;
                if (search["error"].ToString() == "False")
                {
                    // The key is stored before the OTP step so that verify_otp can send it in the
                    // Authorization header.
                    PlayerPrefs.SetString("User_ApiKey", search["apiKey"].ToString());


                    //update UI
                    user_name.text = PlayerPrefs.GetString("User_Name");


                    NativeToolkit.ShowAlert(" ", search["message"].ToString(), null, "Ok");
                    register_panel.SetActive(false);
                    otp_panel.SetActive(true);

                    //send OTP message
                    otp = search["otp"].ToString();
                    // The code is kept in two places: the otp field, which send_sms reads straight
                    // away, and PlayerPrefs, which WaitForAutoLogin checks before sending an SMS
                    // of its own.
                    PlayerPrefs.SetString("User_Otp", search["otp"].ToString());

                    // Must follow the otp assignment above, because send_sms builds its message
                    // from that field.
                    send_sms();


                }
                else
                {
                    NativeToolkit.ShowAlert(" ", search["message"].ToString(), null, "Ok");
                }


            }
            else
            {
                Debug.Log("WWW Error: " + www.error);
                NativeToolkit.ShowAlert(" ", "Error in registering. Try again..", null, "Ok");
            }
        }
        else
        {
            Debug.Log("No internet connectivity found..");
            NativeToolkit.ShowAlert(" ", "No internet connectivity found..", null, "Ok");

        }



    }



    //Login user
    public void login()
    {

        // Same fields and POST shape as register; Start calls this automatically whenever an API
        // key is stored.
        string url = "http://www.issue-reports.example/GRAM/v1/login";

        string name = PlayerPrefs.GetString("User_Name", string.Empty);
        string email = PlayerPrefs.GetString("User_Email", string.Empty);
        string mobile = PlayerPrefs.GetString("User_Mobile");
        string password = PlayerPrefs.GetString("User_Password", string.Empty);


        WWWForm www_Form = new WWWForm();
        www_Form.AddField("name", name);
        www_Form.AddField("email", email);
        www_Form.AddField("mobile", mobile);
        www_Form.AddField("password", password);

        WWW www = new WWW(url, www_Form);
        StartCoroutine(WaitForAutoLogin(www));
    }
    /// <summary>
    /// Routes the user by the reply: status "1" goes to the report screen and any other status to
    /// OTP entry. A rejection, a request error or lost connectivity goes back to registration, and
    /// these failure branches also undo the report screen that Start showed before the reply
    /// arrived.
    /// </summary>
    IEnumerator WaitForAutoLogin(WWW www)
    {
        yield return www;



        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // check for errors
            if (www.error == null)
            {
                Debug.Log("WWW Ok!");

                string response = www.text;

                //save api key to local prefs After parsing as JSON.
                var search = Json.Deserialize(response) as IDictionary;
                if (search["error"].ToString() == "False")
                {
                    // Each successful login replaces the stored key with the one in the reply.
                    PlayerPrefs.SetString("User_ApiKey", search["apiKey"].ToString());


                    //update UI
                    user_name.text = PlayerPrefs.GetString("User_Name");


                    //If the mobile number is already verified, go directly to the base panel. Otherwise show otp verification.
                    if (search["status"].ToString() == "1")
                    {

                        // Verified number: the same panel set that Start shows for auto-login.
                        start_panel.SetActive(false);
                        register_panel.SetActive(false);
                        otp_panel.SetActive(false);
                        base_panel.SetActive(true);
                        report_panel.SetActive(true);


                    }
                    else
                    {
                        // Unverified number: start_panel stays active behind the OTP panel.
                        start_panel.SetActive(true);
                        register_panel.SetActive(false);
                        otp_panel.SetActive(true);
                        base_panel.SetActive(false);
                        report_panel.SetActive(false);

                        // otp is refreshed on every unverified login so that resend_otp sends the
                        // current code. An SMS goes out automatically only when User_Otp is still
                        // unset ("none"), so a code already stored by registration suppresses it.
                        otp = search["otp"].ToString();
                        if (PlayerPrefs.GetString("User_Otp", "none") == "none")
                        {
                            PlayerPrefs.SetString("User_Otp", search["otp"].ToString());
                            send_sms();
                        }

                    }




                }
                else
                {
                    // Rejected login: back to registration, with the server's message shown.
                    start_panel.SetActive(true);
                    register_panel.SetActive(true);
                    otp_panel.SetActive(false);
                    base_panel.SetActive(false);
                    report_panel.SetActive(false);

                    NativeToolkit.ShowAlert(" ", search["message"].ToString(), null, "Ok");
                }


            }
            else
            {
                start_panel.SetActive(true);
                register_panel.SetActive(true);
                otp_panel.SetActive(false);
                base_panel.SetActive(false);
                report_panel.SetActive(false);

                Debug.Log("WWW Error: " + www.error);
                NativeToolkit.ShowAlert(" ", "Error in login. Try again..", null, "Ok");
            }
        }
        else
        {
            start_panel.SetActive(true);
            register_panel.SetActive(true);
            otp_panel.SetActive(false);
            base_panel.SetActive(false);
            report_panel.SetActive(false);

            Debug.Log("No internet connectivity found..");
            NativeToolkit.ShowAlert(" ", "No internet connectivity found..", null, "Ok");

        }



    }

    public void send_sms()
    {

        string mobile = PlayerPrefs.GetString("User_Mobile");
        // The stored number gets 91 put in front before sending; for example, a stored 9876543210
        // becomes 919876543210.
        mobile = "91" + mobile;
        Debug.Log(mobile);

        // The number and code are concatenated into the query string without encoding, so any
        // character with a meaning in a URL, such as & or a space, would change the query that is
        // sent.
        string url = "http://login.smsgatewayhub.com/api/mt/SendSMS?APIKey=YOUR_SMS_API_KEY&senderid=WEBSMS&channel=2&DCS=0&flashsms=0&number=" + mobile + "&text=" + otp;

        WWW www = new WWW(url);
        StartCoroutine(WaitForSms(www));

    }

    /// <summary>
    /// Only logs the gateway's reply; the user sees an alert only when the device is offline.
    /// </summary>
    IEnumerator WaitForSms(WWW www)
    {
        yield return www;



        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // check for errors
            if (www.error == null)
            {
                Debug.Log("WWW Ok!: " + www.text);
            }
            else
            {
                Debug.Log("WWW Error: " + www.error);

            }
        }
        else
        {
            Debug.Log("No internet connectivity found..");
            NativeToolkit.ShowAlert(" ", "No internet connectivity found..", null, "Ok");

        }


    }




    //Otp verification of mobile number during signup
    public void verify_otp()
    {



        // Sends the typed code with the stored API key in the Authorization header. Passing
        // form.data with an explicit header dictionary keeps the request a POST while adding that
        // header.
        string url = "http://www.issue-reports.example/GRAM/v1/verifyotp";
        string localapikey = PlayerPrefs.GetString("User_ApiKey");

        WWWForm www_Form = new WWWForm();
        www_Form.AddField("otp", otp_val.text);

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Authorization", localapikey);

        WWW www = new WWW(url, www_Form.data, headers);
        StartCoroutine(WaitForVerification(www));
    }
    /// <summary>
    /// A correct code opens the report screen. A wrong one leaves the OTP panel up with the
    /// server's message, so the user can try again.
    /// </summary>
    IEnumerator WaitForVerification(WWW www)
    {
        yield return www;



        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // check for errors
            if (www.error == null)
            {
                Debug.Log("WWW Ok!: " + www.text);

                string response = www.text;

                var search = Json.Deserialize(response) as IDictionary;
                if (search["error"].ToString() == "False")
                {

                    NativeToolkit.ShowAlert(" ", search["message"].ToString(), null, "Ok");
                    start_panel.SetActive(false);
                    register_panel.SetActive(false);
                    otp_panel.SetActive(false);
                    base_panel.SetActive(true);
                    report_panel.SetActive(true);

                }
                else
                {
                    NativeToolkit.ShowAlert(" ", search["message"].ToString(), null, "Ok");
                }


            }
            else
            {
                Debug.Log("WWW Error: " + www.error);
                NativeToolkit.ShowAlert(" ", "Error in mobile verification. Try again..", null, "Ok");
            }
        }
        else
        {
            Debug.Log("No internet connectivity found..");
            NativeToolkit.ShowAlert(" ", "No internet connectivity found..", null, "Ok");

        }



    }


    /// <summary>
    /// Same request as send_sms, reusing the code held in otp from the last register or login
    /// reply.
    /// </summary>
    public void resend_otp()
    {
        string mobile = PlayerPrefs.GetString("User_Mobile");
        mobile = "91" + mobile;
        Debug.Log(mobile);

        string url = "http://login.smsgatewayhub.com/api/mt/SendSMS?APIKey=YOUR_SMS_API_KEY&senderid=WEBSMS&channel=2&DCS=0&flashsms=0&number=" + mobile + "&text=" + otp;

        WWW www = new WWW(url);
        StartCoroutine(WaitForSms(www));

    }


    /// <summary>
    /// Leaves the OTP panel without verifying; start_panel and register_panel are not changed here.
    /// </summary>
    public void skip_otp()
    {
        otp_panel.SetActive(false);
        base_panel.SetActive(true);
        report_panel.SetActive(true);

    }

    /// <summary>
    /// Returns from OTP entry to the sign-up screen, the same panel set that every login failure
    /// uses.
    /// </summary>
    public void back_to_login()
    {
        start_panel.SetActive(true);
        register_panel.SetActive(true);
        otp_panel.SetActive(false);
        base_panel.SetActive(false);
        report_panel.SetActive(false);

    }

    //Click photo with native camera
    public void click_photo()
    {
        // The result arrives later, asynchronously, through CameraShotComplete, which OnEnable
        // subscribes.
        NativeToolkit.TakeCameraShot();

    }


    /// <summary>
    /// A path of "Cancelled" marks a dismissed camera; the previous image, preview and flag then
    /// stay as they were.
    /// </summary>
    void CameraShotComplete(Texture2D img, string path)
    {
        if (path != "Cancelled")
        {
            imagePath = path;

            int originWidth = img.width;
            int originHeight = img.height;
            int frameWidth = 256; //keep width fixed and leave only height
            int frameHeight = 256;

            // Images wider than tall get a 512-pixel target width and all others 256, and the
            // height keeps the aspect ratio. So 1024x768 becomes 512x384, 768x1024 becomes 256x341
            // (the floor of 341.33), and a square becomes 256x256.
            if (originWidth > originHeight)
            {
                frameWidth = 512;
            }
            else
            {
                frameWidth = 256;
            }


            // The cast to float comes before the division; integer division would make the ratio 0
            // for every wide image, for example 768/1024.
            float ratio = (float)originHeight / originWidth;
            frameHeight = Mathf.FloorToInt(ratio * frameWidth);


            TextureScale.Bilinear(img, frameWidth, frameHeight);  //Resize textures to optimize image upload
            // Encoding comes after the scaling call, and the sprite rect below reads img.width and
            // img.height afterwards, so both use the texture as TextureScale.Bilinear leaves it.
            bytes = img.EncodeToPNG();

            upload_pic.sprite = Sprite.Create(img, new Rect(0, 0, img.width, img.height), new Vector2(0.5f, 0.5f));
            pic_uploaded.isOn = true;

        }
    }

    public void select_photo()
    {

        // The result arrives through ImagePicked, which OnEnable subscribes.
        NativeToolkit.PickImage();
    }

    /// <summary>
    /// Gallery counterpart of CameraShotComplete with identical handling, so any change to sizing
    /// or encoding has to be made in both.
    /// </summary>
    void ImagePicked(Texture2D img, string path)
    {
        if (path != "Cancelled")
        {
            imagePath = path;


            int originWidth = img.width;
            int originHeight = img.height;
            int frameWidth = 256; //keep width fixed and leave only height
            int frameHeight = 256;



            // Same sizing rule as for camera shots: a 4000x3000 picture becomes 512x384, and a
            // 3000x4000 picture becomes 256x341.
            if (originWidth > originHeight)
            {
                frameWidth = 512;
            }
            else
            {
                frameWidth = 256;
            }


            float ratio = (float)originHeight / originWidth;
            frameHeight = Mathf.FloorToInt(ratio * frameWidth);




            TextureScale.Bilinear(img, frameWidth, frameHeight);  //Resize textures to optimize image upload
            bytes = img.EncodeToPNG();

            upload_pic.sprite = Sprite.Create(img, new Rect(0, 0, img.width, img.height), new Vector2(0.5f, 0.5f));
            pic_uploaded.isOn = true;

        }
    }

    public void contact_us_open()
    {
        contactus_panel.SetActive(true);
        // Opening the contact details also puts the options drawer into its closed state.
        options_panel.GetComponent<Animator>().Play("drawer_close");

    }

    public void contact_us_close()
    {
        // The Android back key in Update also closes this panel.
        contactus_panel.SetActive(false);

    }

    /// <summary>
    /// Builds an Android ACTION_SEND intent with a plain-text subject and message, then starts it
    /// from Unity's current activity through JNI. These Java classes exist only in an Android
    /// player.
    /// </summary>
    public void share_clicked()
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "GRAM");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "Join me on GRAM at https://play.google.com/store/apps/details?id=com.gram.gram");
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
    }



    public void logout_clicked()
    {
        // Deleting User_ApiKey is what stops Start from logging in automatically on the next
        // launch. Name, email, mobile number, password and User_Otp stay in PlayerPrefs.
        PlayerPrefs.DeleteKey("User_ApiKey");
        upload_pic.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        title.text = string.Empty;
        description.text = string.Empty;
        pic_uploaded.isOn = false;

        // Paging positions go back to the first card, as they are at Start.
        gram_data.my_issue_num = 0;
        gram_data.other_issue_num = 0;

        start_panel.SetActive(true);
        register_panel.SetActive(true);
        otp_panel.SetActive(false);
        base_panel.SetActive(false);
        report_panel.SetActive(false);
        confirm_panel.SetActive(false);
        myreports_panel.SetActive(false);
        activities_panel.SetActive(false);
        contactus_panel.SetActive(false);

        options_panel.GetComponent<Animator>().Play("drawer_close");

    }

    public void report_clicked()
    {
        // Only opens the confirmation panel; submission is done by report(), not here.
        confirm_panel.SetActive(true);

    }

    public void confirm_back_clicked()
    {
        confirm_panel.SetActive(false);

    }

    public void confirm_clicked()
    {

        // Hides the confirmation and clears the form on the device without sending any request.
        confirm_panel.SetActive(false);
        upload_pic.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        title.text = string.Empty;
        description.text = string.Empty;
        pic_uploaded.isOn = false;
    }



    public void report()
    {

        // Checks run in order and each returns early with an alert: location permission first,
        // then the photo. Submission then takes two requests: this one creates the task, and
        // WaitForReportingMsg uploads the image using the ids the server returns.
        if (Input.location.isEnabledByUser)
        {
            //Get the current location from native usage.
            NativeToolkit.StartLocation();




        }
        else
        {
            NativeToolkit.ShowAlert(" ", "Please enable your GPS location in phone settings.", null, "Ok");
            return;
        }

        // Title and description are not checked here; if the server rejects the request, an alert
        // later asks for them.
        if (!pic_uploaded.isOn)
        {
            NativeToolkit.ShowAlert(" ", "Please upload photo. We will get your location automatically.", null, "Ok");
            return;
        }


        //Disable Report Button until the response is received. This also prevents multiple issue reporting at the same time.
        report_btn.interactable = false;



        // Every final path of WaitForReportingMsg and UploadFile sets the button back to
        // interactable. Any new branch added there must do the same, or the button stays disabled.
        string api_key = PlayerPrefs.GetString("User_ApiKey");


        string url = "http://www.issue-reports.example/GRAM/v1/tasks";


        WWWForm www_Form = new WWWForm();
        www_Form.AddField("task", title.text);
        www_Form.AddField("taskdescription", description.text);
        // Coordinates are read in the same call that started location tracking.
        www_Form.AddField("lat", NativeToolkit.GetLatitude().ToString());
        www_Form.AddField("lng", NativeToolkit.GetLongitude().ToString());
        // The pincode falls back to "0" when none has been saved.
        www_Form.AddField("pincode", PlayerPrefs.GetString("User_Pincode", "0"));

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Authorization", api_key);

        WWW www = new WWW(url, www_Form.data, headers);

        StartCoroutine(WaitForReportingMsg(www));





    }

    /// <summary>
    /// On success it chains UploadFile with user_id and task_id, parsed as integers from the reply,
    /// and leaves the button disabled until the upload finishes.
    /// </summary>
    IEnumerator WaitForReportingMsg(WWW www)
    {
        yield return www;



        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // check for errors
            if (www.error == null)
            {
                Debug.Log("WWW Ok!: " + www.text);

                string response = www.text;
                var search = Json.Deserialize(response) as IDictionary;
                if (search["error"].ToString() == "False")
                {

                    int userId = int.Parse(search["user_id"].ToString());
                    int taskId = int.Parse(search["task_id"].ToString());

                    StartCoroutine(UploadFile(userId, taskId));

                }
                else
                {
                    NativeToolkit.ShowAlert(" ", search["message"].ToString(), null, "Ok");

                    report_btn.interactable = true;
                }


            }
            else
            {
                Debug.Log("WWW Error: " + www.error);
                // A request error is reported to the user as a missing photo, title or
                // description, the fields this flow sends.
                NativeToolkit.ShowAlert(" ", "Please upload a pic and fill the issue title and short description.", null, "Ok");

                report_btn.interactable = true;
            }
        }
        else
        {
            Debug.Log("No internet connectivity found..");
            NativeToolkit.ShowAlert(" ", "No internet connectivity found..", null, "Ok");

            report_btn.interactable = true;
        }



    }

    /// <summary>
    /// Posts user_id, task_id and the PNG as multipart form data. The file is named from both ids;
    /// for example, user 7 and task 42 give image_7_42.png.
    /// </summary>
    IEnumerator UploadFile(int userId, int taskId)
    {

        string url = "http://www.issue-reports.example/GRAM/v1/AndroidFileUpload/fileUpload.php";

        WWWForm form = new WWWForm();
        form.AddField("user_id", userId);
        form.AddField("task_id", taskId);
        form.AddBinaryData("image", bytes, "image_" + userId + "_" + taskId + ".png", "image/png");

        WWW upload = new WWW(url, form);



        // The native spinner and wait_obj are shown only while waiting and are hidden before any
        // branch runs, so no path leaves them visible.
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.DarkLarge);
        Handheld.StartActivityIndicator();
        wait_obj.SetActive(true);

        yield return upload;

        wait_obj.SetActive(false);
        Handheld.StopActivityIndicator();

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // check for errors
            if (upload.error == null)
            {
                Debug.Log("WWW Ok!: " + upload.text);

                string response = upload.text;
                var search = Json.Deserialize(response) as IDictionary;
                if (search["error"].ToString() == "False")
                {

                    // Success shows the message and resets the preview and fields. A server
                    // rejection shows its message but keeps the form filled, so the user can send
                    // it again.
                    NativeToolkit.ShowAlert(" ", search["message"].ToString(), null, "Ok");

                    //reset the preview card after successful reporting
                    upload_pic.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    title.text = string.Empty;
                    description.text = string.Empty;
                    pic_uploaded.isOn = false;
                }
                else
                {

                    NativeToolkit.ShowAlert(" ", search["message"].ToString(), null, "Ok");

                }

                // Re-enabled for both server outcomes.
                report_btn.interactable = true;


            }
            else
            {
                Debug.Log("WWW Error: " + upload.error);
                NativeToolkit.ShowAlert(" ", "WWW Error: " + upload.error, null, "Ok");

                report_btn.interactable = true;
            }
        }
        else
        {
            Debug.Log("No internet connectivity found..");
            NativeToolkit.ShowAlert(" ", "No internet connectivity found..", null, "Ok");

            report_btn.interactable = true;
        }



    }

    /// <summary>
    /// Sending no body while passing a header dictionary makes WWW issue a GET, so the same tasks
    /// address used to create a report returns the user's list here.
    /// </summary>
    void get_all_user_issues()
    {


        string api_key = PlayerPrefs.GetString("User_ApiKey");

        string url = "http://www.issue-reports.example/GRAM/v1/tasks";


        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Authorization", api_key);

        WWW www = new WWW(url, null, headers);

        StartCoroutine(WaitForUserIssues(www));

    }

    /// <summary>
    /// Rebuilds gram_data.my_issues_dict from the reply, decides which image indexes need caching,
    /// then hands off to cache_images and update_my_issue_card. A reply whose error field is not
    /// "False" changes nothing and shows nothing.
    /// </summary>
    IEnumerator WaitForUserIssues(WWW www)
    {
        yield return www;



        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // check for errors
            if (www.error == null)
            {
                Debug.Log("WWW Ok!: " + www.text);

                string response = www.text;

                var search = Json.Deserialize(response) as IDictionary;
                if (search["error"].ToString() == "False")
                {


                    IList search_val = new List<string>();
                    try
                    {
                        search_val = search["tasks"] as IList;
                    }
                    catch
                    {

                    }




                    //Copy all values from existing array of dictionary to temp array of dictionary
                    temp_dict_reports.Clear();
                    // Previous entries are copied out before the Clear below, so the comparison
                    // sees the last fetch. The copied lists are the same objects, which works
                    // because each fetch builds new lists.
                    foreach (KeyValuePair<int, List<string>> pair in gram_data.my_issues_dict)
                    {
                        temp_dict_reports.Add(pair.Key, pair.Value);
                    }


                    int i = 0;
                    gram_data.my_issues_dict.Clear();
                    // The total is stored both in gram_data, for paging, and in PlayerPrefs under
                    // My_Issues_Total.
                    gram_data.my_issue_tol = search_val.Count;

                    PlayerPrefs.SetInt("My_Issues_Total", search_val.Count);

                    //Keep the latest/new cache url indexes here and then cache only the required one
                    gram_data.cache_indexes_myreport.Clear();


                    foreach (IDictionary issue in search_val)
                    {
                        if (i == search_val.Count)
                        {
                            break;
                        }

                        // Each entry is a list of eight strings in fixed positions: 0 id, 1 task,
                        // 2 taskdescription, 3 imageurl, 4 createdAt, 5 status, 6 "none", and 7
                        // the User_ApiKey_Report preference or "none". The caching check below
                        // reads positions 3 and 7.
                        List<string> _list = new List<string>();
                        _list.Add(issue["id"].ToString());
                        _list.Add(issue["task"].ToString());
                        _list.Add(issue["taskdescription"].ToString());
                        _list.Add(issue["imageurl"].ToString());
                        _list.Add(issue["createdAt"].ToString());
                        _list.Add(issue["status"].ToString());
                        _list.Add("none");
                        _list.Add(PlayerPrefs.GetString("User_ApiKey_Report", "none"));

                        gram_data.my_issues_dict.Add(i, _list);

                        //Only add new url indexes for caching
                        if (temp_dict_reports.ContainsKey(i))
                        {
                            Debug.Log("Inside caching condition check");

                            // An index is queued for caching when it is new, or when its image URL
                            // (slot 3) or key slot (slot 7) differs from the last fetch. For
                            // example, if the last fetch had 3 reports and this one has 5, with
                            // report 1's URL changed, then indexes 1, 3 and 4 are queued.
                            List<string> temp_list = temp_dict_reports[i];

                            string img_url = temp_list[3];
                            string api_key = temp_list[7];


                            if (_list[7] != api_key || _list[3] != img_url)
                            {

                                gram_data.cache_indexes_myreport.Add(i);
                                Debug.Log("Added new url to cache");

                            }

                        }
                        else
                        {
                            gram_data.cache_indexes_myreport.Add(i);
                            Debug.Log("Added new url to cache first time");

                        }


                        i++;
                    }



                    if (gram_data.my_issue_tol > 0)
                    {
                        //Call caching the images here
                        cache_images _cache_images = FindObjectOfType<cache_images>();
                        // cache_myreport_images receives the full report count, unlike the feed
                        // path, which is capped at 20.
                        _cache_images.cache_myreport_images(gram_data.my_issue_tol);

                        //call function to prepare the downloaded image for the first index
                        update_my_issue_card _update_my_issue_card = FindObjectOfType<update_my_issue_card>();
                        // The index is reset before update_card, so every fresh fetch shows the
                        // first report.
                        gram_data.my_issue_num = 0;
                        _update_my_issue_card.update_card(gram_data.my_issue_num);
                    }

                    else
                    {
                        // With no reports, the user is told and the card is reset instead of
                        // drawn.
                        NativeToolkit.ShowAlert(" ", "You have not reported any issues yet.", null, "Ok");

                        gram_data.my_issue_num = 0;
                        update_my_issue_card _update_my_issue_card = FindObjectOfType<update_my_issue_card>();
                        _update_my_issue_card.reset_card();
                    }


                }


            }
            else
            {
                Debug.Log("WWW Error: " + www.error);
                NativeToolkit.ShowAlert(" ", "Network Error. Try again..", null, "Ok");
            }
        }
        else
        {
            Debug.Log("No internet connectivity found..");
            NativeToolkit.ShowAlert(" ", "No internet connectivity found..", null, "Ok");

        }



    }

    public void my_issues_next_btn()
    {
        // Clamps at the last index: with 3 reports and the index at 2, a press stays at 2. With no
        // reports the index is held at 0, and the card is redrawn on every press even when the
        // index has not changed.
        if (gram_data.my_issue_tol > 0)
        {
            gram_data.my_issue_num++;

            if (gram_data.my_issue_num > gram_data.my_issue_tol - 1)
            {
                gram_data.my_issue_num = gram_data.my_issue_tol - 1;
            }
        }
        else
        {
            gram_data.my_issue_num = 0;
        }

        update_my_issue_card _update_my_issue_card = FindObjectOfType<update_my_issue_card>();
        _update_my_issue_card.update_card(gram_data.my_issue_num);
    }

    public void my_issues_prev_btn()
    {
        // Decrements, then clamps at 0; unlike the next button, it does not check the total.
        gram_data.my_issue_num--;

        if (gram_data.my_issue_num < 0)
        {
            gram_data.my_issue_num = 0;
        }

        update_my_issue_card _update_my_issue_card = FindObjectOfType<update_my_issue_card>();
        _update_my_issue_card.update_card(gram_data.my_issue_num);
    }

    public void rateApp()
    {
        // Opens the store page through the platform's URL handler.
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.gram.gram");
    }

    void get_all_other_issues()
    {

        string api_key = PlayerPrefs.GetString("User_ApiKey");

        // Same GET with the API key as for the user's own reports, but against the othertasks
        // endpoint.
        string url = "http://www.issue-reports.example/GRAM/v1/othertasks";


        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Authorization", api_key);

        WWW www = new WWW(url, null, headers);

        StartCoroutine(WaitForOtherIssues(www));

    }

    /// <summary>
    /// Same rebuild and cache-index logic as WaitForUserIssues, applied to other_issues_dict,
    /// temp_dict_feeds and cache_indexes_feed, with the User_ApiKey_Feed preference in slot 7.
    /// </summary>
    IEnumerator WaitForOtherIssues(WWW www)
    {
        yield return www;



        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // check for errors
            if (www.error == null)
            {
                Debug.Log("WWW Ok!: " + www.text);

                string response = www.text;

                var search = Json.Deserialize(response) as IDictionary;
                if (search["error"].ToString() == "False")
                {


                    IList search_val = new List<string>();

                    try
                    {
                        search_val = search["tasks"] as IList;
                    }
                    catch
                    {

                    }


                    //Copy all values from existing array of dictionary to temp array of dictionary
                    temp_dict_feeds.Clear();
                    foreach (KeyValuePair<int, List<string>> pair in gram_data.other_issues_dict)
                    {
                        temp_dict_feeds.Add(pair.Key, pair.Value);
                    }



                    int i = 0;
                    gram_data.other_issues_dict.Clear();
                    gram_data.other_issue_tol = search_val.Count;

                    // The feed total is stored under Other_Issues_Total, alongside
                    // gram_data.other_issue_tol.
                    PlayerPrefs.SetInt("Other_Issues_Total", search_val.Count);
                    //Keep the latest/new cache url indexes here and then cache only the required one
                    gram_data.cache_indexes_feed.Clear();


                    foreach (IDictionary issue in search_val)
                    {
                        if (i == search_val.Count)
                        {
                            break;
                        }

                        List<string> _list = new List<string>();
                        _list.Add(issue["id"].ToString());
                        _list.Add(issue["task"].ToString());
                        _list.Add(issue["taskdescription"].ToString());
                        _list.Add(issue["imageurl"].ToString());
                        _list.Add(issue["createdAt"].ToString());
                        _list.Add(issue["status"].ToString());
                        _list.Add("none");
                        _list.Add(PlayerPrefs.GetString("User_ApiKey_Feed", "none"));

                        gram_data.other_issues_dict.Add(i, _list);



                        //Only add new url indexes for caching
                        if (temp_dict_feeds.ContainsKey(i))
                        {

                            Debug.Log("Inside caching condition check");

                            List<string> temp_list = temp_dict_feeds[i];

                            string img_url = temp_list[3];
                            string api_key = temp_list[7];


                            if (_list[7] != api_key || _list[3] != img_url)
                            {

                                gram_data.cache_indexes_feed.Add(i);
                                Debug.Log("Added new url to cache");

                            }

                        }
                        else
                        {
                            gram_data.cache_indexes_feed.Add(i);
                            Debug.Log("Added new url to cache first time");

                        }


                        i++;
                    }


                    if (gram_data.other_issue_tol > 0)
                    {

                        //Call caching the images here
                        cache_images _cache_images = FindObjectOfType<cache_images>();

                        // Image caching is capped at 20 feed entries, while the list and paging
                        // still cover every entry: 7 entries cache 7, and 35 entries cache 20.
                        if (gram_data.other_issue_tol < 20)  //cache total only 20 images at max for feeds
                        {
                            _cache_images.cache_feed_images(gram_data.other_issue_tol);
                        }
                        else
                        {
                            _cache_images.cache_feed_images(20);
                        }


                        update_other_issue_card _update_other_issue_card = FindObjectOfType<update_other_issue_card>();
                        gram_data.other_issue_num = 0;
                        _update_other_issue_card.update_card(gram_data.other_issue_num);
                    }
                    else
                    {
                        NativeToolkit.ShowAlert(" ", "No activity feeds available..", null, "Ok");

                        gram_data.other_issue_num = 0;
                        update_other_issue_card _update_other_issue_card = FindObjectOfType<update_other_issue_card>();
                        _update_other_issue_card.reset_card();
                    }

                }


            }
            else
            {
                Debug.Log("WWW Error: " + www.error);
                NativeToolkit.ShowAlert(" ", "Network error. Try again..", null, "Ok");
            }
        }
        else
        {
            Debug.Log("No internet connectivity found..");
            NativeToolkit.ShowAlert(" ", "No internet connectivity found..", null, "Ok");

        }



    }

    public void other_issues_next_btn()
    {
        // Same clamp as my_issues_next_btn, applied to the feed index and total.
        if (gram_data.other_issue_tol > 0)
        {
            gram_data.other_issue_num++;

            if (gram_data.other_issue_num > gram_data.other_issue_tol - 1)
            {
                gram_data.other_issue_num = gram_data.other_issue_tol - 1;
            }
        }
        else
        {
            gram_data.other_issue_num = 0;
        }

        update_other_issue_card _update_other_issue_card = FindObjectOfType<update_other_issue_card>();
        _update_other_issue_card.update_card(gram_data.other_issue_num);
    }

    public void other_issues_prev_btn()
    {
        // Same floor at 0 as my_issues_prev_btn.
        gram_data.other_issue_num--;

        if (gram_data.other_issue_num < 0)
        {
            gram_data.other_issue_num = 0;
        }

        update_other_issue_card _update_other_issue_card = FindObjectOfType<update_other_issue_card>();
        _update_other_issue_card.update_card(gram_data.other_issue_num);
    }




    public void close_fullscreen()
    {
        fullscreen_panel.SetActive(false);

        //Reset landscape auto rotation back to normal
        Screen.orientation = ScreenOrientation.Portrait;
        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;

    }

    void Update()
    {
        //For Handling android back button
        if (Input.GetKeyUp(KeyCode.Escape))
        {


            // The Android back key is handled in priority order: the OTP panel returns to
            // registration, otherwise the contact panel closes, otherwise fullscreen closes. Only
            // one step runs per press, and when none of these panels is open the app asks whether
            // to exit.
            if (!otp_panel.activeSelf && !contactus_panel.activeSelf && !fullscreen_panel.activeSelf)
            {
                // The answer arrives through the callback; only Yes, passed as true, leads to
                // quitting.
                NativeToolkit.ShowConfirm("Do you want to exit app ?", string.Empty, (bool result) =>
                {
                    DialogFinished(result);

                }, "Yes", "No");
            }
            else if (otp_panel.activeSelf)
            {

                register_panel.SetActive(true);
                otp_panel.SetActive(false);
            }
            else if (contactus_panel.activeSelf)
            {

                contactus_panel.SetActive(false);
            }
            else if (fullscreen_panel.activeSelf)
            {

                fullscreen_panel.SetActive(false);

                //Reset landscape auto rotation back to normal
                Screen.orientation = ScreenOrientation.Portrait;
                Screen.orientation = ScreenOrientation.AutoRotation;
                Screen.autorotateToLandscapeLeft = false;
                Screen.autorotateToLandscapeRight = false;
            }
        }
    }

    void DialogFinished(bool result)
    {
        if (result)
        {

            // Application.Quit has no effect when running inside the Unity Editor.
            Application.Quit();
        }
    }

}
