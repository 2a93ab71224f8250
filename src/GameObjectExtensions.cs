/*
 * Null-tolerant GameObject helpers: each returns silently on a null object, and the two button
 * helpers also return when no Button component is attached.
 */
using UnityEngine;
using UnityEngine.UI;

public static class gameobjectExtensions
{
  public static void SetActiveEx(this GameObject obj, bool b)
  {
    if(obj==null)
      return;
    
    obj.SetActive(b);
  }
    public static void ButtonActivateSwitchIs(this GameObject obj, bool b)
    {
        if (obj == null)
            return;
    
        Button button = obj.GetComponent<Button>();
    
        if (button == null)
            return;
    
        button.enabled = b;
        // Enabled buttons get an opaque white tint, while disabled ones get grey at half
        // brightness with 0.9 alpha; both branches expect an Image on the same object.
        if (b)
        {
            obj.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            obj.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 0.9f);
        }
    }
    public static void ButtonEnabledIs(this GameObject obj, bool b)
    {
        if (obj == null)
            return;
    
        Button button = obj.GetComponent<Button>();
    
        if (button == null)
            return;
    
        button.enabled = b;
    }
}
