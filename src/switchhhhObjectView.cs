using UnityEngine;

public class switchhhhObjectView : MonoBehaviour {
    GameObject targetObject;

    public void setObject(GameObject aaa)
    {
        targetObject = aaa;
    }
    public void removObject()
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
