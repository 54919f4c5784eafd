using UnityEngine;
using UnityEngine.UI; 

public class save_pincode : MonoBehaviour 
{
    void Start()
    {
      gameObject.GetComponent<InputField>().text = PlayerPrefs.GetString("User_Pincode");
      InputField mainInputField = gameObject.GetComponent<InputField>();
      InputField.SubmitEvent se = new InputField.SubmitEvent();
      se.AddListener(SubmitName);
      mainInputField.onEndEdit = se;
    }

    private void SubmitName(string arg0)
    {
	  PlayerPrefs.SetString("User_Pincode", arg0);
    }
}
