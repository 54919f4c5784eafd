/*
 * Start fills the attached InputField from PlayerPrefs key User_Email, and each time editing ends
 * the field's text is written back under that key.
 */
using UnityEngine;
using UnityEngine.UI; 

public class save_email : MonoBehaviour 
{
    void Start()
    {
      gameObject.GetComponent<InputField>().text = PlayerPrefs.GetString("User_Email");
      InputField mainInputField = gameObject.GetComponent<InputField>();
      InputField.SubmitEvent se = new InputField.SubmitEvent();
      se.AddListener(SubmitEmail);
      mainInputField.onEndEdit = se;
    }

    private void SubmitEmail(string email)
    {
	  PlayerPrefs.SetString("User_Email", email);
    }

}
