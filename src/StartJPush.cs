using UnityEngine;

public class StartJPush : MonoBehaviour {
  // Use this for initialization
  void Start () {
    // Init receives this object's name, and DontDestroyOnLoad keeps it alive across scene loads,
    // so renaming or destroying it breaks the binding.
    JPush.JPushBinding.Init(gameObject.name);
    DontDestroyOnLoad(gameObject);
  }
}
