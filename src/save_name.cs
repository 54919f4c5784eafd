/*
 * Start fills the attached InputField from PlayerPrefs key User_Name, and each time editing ends
 * the field's text is written back under that key.
 */
using UnityEngine;
using UnityEngine.UI; 

public class save_name : MonoBehaviour 
{
    void Start()
    {
      gameObject.GetComponent<InputField>().text = PlayerPrefs.GetString("User_Name");
      InputField mainInputField = gameObject.GetComponent<InputField>();
      InputField.SubmitEvent se = new InputField.SubmitEvent();
      se.AddListener(SubmitName);
      mainInputField.onEndEdit = se;
    }

    private void SubmitName(string name)
    {
	  PlayerPrefs.SetString("User_Name", name);
    }

}
