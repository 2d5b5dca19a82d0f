/*
 * Builds a GUIStyle from a text colour and font style.
 */
using UnityEditor;
using UnityEngine;

public class EditorHelper : MonoBehaviour {

	public static GUIStyle TextStyle(Color textColor, FontStyle fontStyle){
		return new GUIStyle() { normal = {textColor = textColor}, fontStyle = fontStyle };
	}
}
