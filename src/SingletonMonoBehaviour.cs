/*
 * Generic singleton base: Instance returns a cached T, searching the scene on first use, and Awake
 * registers the first component to wake and destroys later duplicates.
 */
using UnityEngine;

public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    //インスタンス
    private static T instance;
    
    public static T Instance
    {
        get
        {
            //instanceがnullだったら
            //フィールド内からT型のコンポーネントを検索
            if (instance == null)
            {
                // Unsorted search; with several T present, which one is taken is not defined.
                T[] instances = FindObjectsByType<T>(FindObjectsSortMode.None);
                if (instances.Length > 0)
                {
                    instance = instances[0];
                }
            }

            return instance;
        }
    }

    protected virtual void Awake()
    {
        CheckInstance();
    }

    protected bool CheckInstance()
    {
        if (instance == null)
        {
            instance = this as T;
            return true;
        }
        else if (Instance == this)
        {
            return true;
        }

        // Destroys only this component, not its GameObject.
        Destroy(this);
        return false;
    }
}
