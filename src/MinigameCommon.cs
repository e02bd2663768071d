/*
 * Abstract base for each minigame. The controller reads and writes these shared score, timer,
 * level and reward fields and drives the game through the six abstract lifecycle calls.
 */
using UnityEngine;

public abstract class MinigameCommon : MonoBehaviour
{
    [HideInInspector]
    public int index;
    [HideInInspector]
    public float timer;
    [HideInInspector]
    public int score;
    [HideInInspector]
    public int goal;
    [HideInInspector]
    public int level;
    [HideInInspector]
    public int reward;

    public abstract void Reset();
    public abstract void LevelUp();
    public abstract void Over();
    public abstract void Tick();
    public abstract void Resume();
    public abstract void Pause();
}
