/*
 * Start fills the attached InputField from PlayerPrefs key User_Mobile, and the text is saved back
 * when editing ends.
 */
using UnityEngine;
using UnityEngine.UI; 

public class save_mobile : MonoBehaviour 
{
    void Start()
    {
      gameObject.GetComponent<InputField>().text = PlayerPrefs.GetString("User_Mobile");
      InputField mainInputField = gameObject.GetComponent<InputField>();
      InputField.SubmitEvent se = new InputField.SubmitEvent();
      se.AddListener(SubmitMobile);
      // Assigning a new SubmitEvent replaces the field's existing onEndEdit event and its
      // listeners.
      mainInputField.onEndEdit = se;
    }

    private void SubmitMobile(string mobile)
    {
	  PlayerPrefs.SetString("User_Mobile", mobile);
    }

}
