/*
 * A rolling rock that destroys itself after 300 seconds. Whenever OnUpdate is called, it
 * unregisters itself from StageRock if play is not in the Game state or it has fallen below y =
 * -15.
 */
using UnityEngine;

public class RollRock : MonoBehaviour
{
    private void Start()
    {
        Destroy(this.gameObject, 300f);
    }

    public void OnUpdate()
    {
        if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game)
        {
            SingletonMonoBehaviour<StageRock>.Instance.UnregisterProjectile(this);
            return;
        }

        if(transform.position.y < -15f)
        {
            SingletonMonoBehaviour<StageRock>.Instance.UnregisterProjectile(this);
        }

    }
}
