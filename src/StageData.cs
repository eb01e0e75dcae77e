/*
 * An asset holding a stage's list of waves, creatable from the TD/Stage Data menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewStage", menuName = "TD/Stage Data")]
public class StageData : ScriptableObject
{
    public List<WaveData> waves;
}
