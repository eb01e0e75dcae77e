/*
 * Reuses copies of one prefab kept as children of this object: Start creates insCount inactive
 * copies, and GetObject moves and activates the first inactive child, or instantiates an extra
 * child when all copies are active.
 */
using UnityEngine;

public class Pool : MonoBehaviour
{
    [SerializeField] private GameObject insObj;
    public int insCount = 20;
    private Transform pool;
    
    void Start()
    {
        // Set only here, so GetObject needs Start to have run first.
        pool = transform;
        
        for (int i = 0; i < insCount; i++)
        {
            GameObject ob = Instantiate(insObj,transform.position,Quaternion.identity,pool);
            ob.SetActive(false);
        }
    }


    public GameObject GetObject(Vector3 pos, Quaternion qua)
    {
        foreach (Transform child in pool)
        {
            if (!child.gameObject.activeSelf)
            {
                child.SetPositionAndRotation(pos, qua);
                child.gameObject.SetActive(true);
                return child.gameObject;
            }    
        }
        
        //プールが尽きたら増やす
        
        GameObject newObj = Instantiate(insObj,pos, qua,pool);
        
        return newObj;
    }
}
