/*
 * Holds one GameObject reference. deActive sets BattleController.btl.IsDoing, then deactivates the
 * object and clears the reference, so a second call in a row returns false and has no side
 * effects.
 */
using UnityEngine;

public class SwitchObjectView : MonoBehaviour {
    GameObject targetObject;

    public void setObject(GameObject target)
    {
        targetObject = target;
    }
    public void removeObject()
    {
        targetObject = null;
    }
    public GameObject rtnObject()
    {
        return targetObject;
    }

    public bool deActive()
    {
        if(targetObject == null)
        {
            return false;
        }
        BattleController.btl.IsDoing = true;
        targetObject.SetActive(false);
        targetObject = null;
        return true;
    }
}
