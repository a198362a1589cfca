/*
 * Swaps the BackGround image's sprite to the left, middle or right sprite that a caller picks
 * through SetType.
 */
using UnityEngine;
using UnityEngine.UI;

public class NavigationBase : MonoBehaviour {
  public enum NavigationType {
    Left,
    Middle,
    Right
  }
  public Sprite Middle, Left, Right;
  public Image BackGround;
  public void SetType(NavigationType Type) {
    // A value outside the three cases leaves the sprite unchanged.
    switch(Type) {
    case NavigationType.Left:
      BackGround.sprite = Left;
      break;
    case NavigationType.Middle:
      BackGround.sprite = Middle;
      break;
    case NavigationType.Right:
      BackGround.sprite = Right;
      break;
    }
  }
}
