/*
 * Keeps one prefab's pooled copies in a list. Awake pre-creates pooledAmount inactive copies, and
 * GetPooledObject hands out the first copy that is inactive in the hierarchy, creating another
 * copy when none is free. Awake must run before either public method is called, because it creates
 * the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewObjectPoolerScript : MonoBehaviour
{
	private List<GameObject> pooledObjects;
	
	public List<GameObject> PooledObjects {
		get {
			return pooledObjects;
		}
		set {
			pooledObjects = value;
		}
	}
	
	[SerializeField]
	private GameObject pooledObject;
	private bool willGrow = true;
	[SerializeField]
	private int pooledAmount = 18;
	
	void Awake ()
	{

		pooledObjects = new List<GameObject> ();
		for (int i=0; i<pooledAmount; i++) {
			addObject ();
		}
	}
	
	GameObject addObject ()
	{
		GameObject obj = Instantiate (pooledObject);
        // Copies start inactive so they count as free until a caller activates them.
        obj.SetActive(false);
		pooledObjects.Add (obj);
		return obj;
	}

	public GameObject GetPooledObject ()
	{
		for (int i=0; i<pooledObjects.Count; i++) {
			// This tests activeInHierarchy rather than activeSelf. A copy that is active itself
			// but sits under an inactive parent is therefore treated as free.
			if (!pooledObjects [i].activeInHierarchy) {
				return pooledObjects [i];
			}
		}
		if (willGrow) {
			return addObject ();
		}
		return null;
	}
    //Makes pooled objects not active in hierarchy, thus ready to reuse data - sprites, positioned, etc.
    public void ClearPooledObject()
    {
        for (int i = 0; i < pooledObjects.Count; i++)
        {
            if (pooledObjects[i].activeInHierarchy)
            {
                pooledObjects[i].SetActive(false);
            }
        }
    }
}
