/*
 * Keeps a row of background segments around the player by moving the rearmost segment to the
 * front, or the foremost to the back, whenever the player gets more than half a unit from the
 * current center. resetTriggerZ tracks that center: it starts at this object's Z and moves one
 * unitSizeZ per shift. The shift of count times unitSizeZ keeps the row continuous when segments
 * are spaced one unit apart.
 */
using UnityEngine;

// 背景・ステージオブジェクトをプレイヤーの前後に並べて回転させるスクリプトです
public class FollowPlayerObjects : MonoBehaviour
{
    // プレイヤーのTransformをインスペクターから設定
    public Transform playerTransform;
    // 背景・ステージオブジェクトをインスペクターから設定します
    public Transform[] backgroundObjects;
    public float unitSizeZ = 100f;       // 背景の1つのZ軸の長さ（ユニット）

    private float resetTriggerZ;

    void Start()
    {
        // 初期チェック
        if (playerTransform == null)
        {
            Debug.LogError("Player Transform is not assigned!");
            enabled = false;
            return;
        }
        if (backgroundObjects == null || backgroundObjects.Length == 0)
        {
            Debug.LogError("Background Objects array is empty!");
            enabled = false;
            return;
        }
        // 末端発見に使う位置
        resetTriggerZ = transform.position.z;
    }

    void Update()
    {
        // プレイヤーと中央ステージの位置の差
        float distanceToZero = playerTransform.position.z - resetTriggerZ;

        // 中央から半ユニット以上前である
        if (distanceToZero > unitSizeZ / 2f)
        {
            // 再配置の目標位置を、中央地点から1ユニット分前へ
            resetTriggerZ += unitSizeZ;

            // 一番後ろにあるやつを取得
            Transform minZObj = backgroundObjects[0];
            float minZ = minZObj.position.z;
            for (int i = 1; i < backgroundObjects.Length; i++)
            {
                if (backgroundObjects[i].position.z < minZ)
                {
                    minZ = backgroundObjects[i].position.z;
                    minZObj = backgroundObjects[i];
                }
            }

            // 取得したやつを、一番前に配置させる
            minZObj.position = new Vector3(
                minZObj.position.x,
                minZObj.position.y,
                minZ + unitSizeZ * backgroundObjects.Length
            );
        }

        else if (distanceToZero < -unitSizeZ / 2f)
        {
            // Mirror case: the center moves back one unit and the foremost segment goes a full row
            // length behind its own position, so in the example a segment at 300 returns to 0.
            resetTriggerZ -= unitSizeZ;

            Transform maxZObj = backgroundObjects[0];
            float maxZ = maxZObj.position.z;
            for (int i = 1; i < backgroundObjects.Length; i++)
            {
                if (backgroundObjects[i].position.z > maxZ)
                {
                    maxZ = backgroundObjects[i].position.z;
                    maxZObj = backgroundObjects[i];
                }
            }

            maxZObj.position = new Vector3(
                maxZObj.position.x,
                maxZObj.position.y,
                maxZ - unitSizeZ * backgroundObjects.Length
            );
        }
    }
}
