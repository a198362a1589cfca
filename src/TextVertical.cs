/*
 * Puts a newline between each pair of characters of its Text on Start, so "ABC" shows as A, B and
 * C stacked vertically.
 */
using UnityEngine;
using UnityEngine.UI;
public class TextVertical : MonoBehaviour
{
	void Start()
	{
		SetVerticalText(GetComponent<Text>().text);
	}
	public void SetVerticalText(string text)
	{
		string tempStr = string.Empty;
		for (int i = 0; i < GetComponent<Text>().text.Length; i++)
		{
			if (i != GetComponent<Text>().text.Length - 1)
			{
				tempStr += GetComponent<Text>().text.Substring(i, 1) + "\n";
			}
			else
			{
				tempStr += GetComponent<Text>().text.Substring(i, 1);
			}
		}
		GetComponent<Text>().text = tempStr;
	}
}
