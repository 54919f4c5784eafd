/*
 * Start fills the attached InputField from PlayerPrefs key User_Password, and the text is saved
 * back when editing ends.
 */
using UnityEngine;
using UnityEngine.UI; 

public class save_password : MonoBehaviour 
{
    void Start()
    {
      gameObject.GetComponent<InputField>().text = PlayerPrefs.GetString("User_Password");
      InputField mainInputField = gameObject.GetComponent<InputField>();
      InputField.SubmitEvent se = new InputField.SubmitEvent();
      se.AddListener(SubmitPassword);
      mainInputField.onEndEdit = se;
    }

    /// <summary>
    /// Runs on every end of editing, including a plain loss of focus.
    /// </summary>
    private void SubmitPassword(string password)
    {
	  PlayerPrefs.SetString("User_Password", password);
    }

}
