/*
 * Start fills the attached InputField from PlayerPrefs key User_Pincode, and the text is saved
 * back when editing ends.
 */
using UnityEngine;
using UnityEngine.UI; 

public class save_pincode : MonoBehaviour 
{
    void Start()
    {
      gameObject.GetComponent<InputField>().text = PlayerPrefs.GetString("User_Pincode");
      InputField mainInputField = gameObject.GetComponent<InputField>();
      InputField.SubmitEvent se = new InputField.SubmitEvent();
      se.AddListener(SubmitPincode);
      mainInputField.onEndEdit = se;
    }

    /// <summary>
    /// Stores the text exactly as entered, with no format check.
    /// </summary>
    private void SubmitPincode(string pincode)
    {
	  PlayerPrefs.SetString("User_Pincode", pincode);
    }
}
