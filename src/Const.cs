/*
 * Shared game constants: fixed counts, costs and rates, plus one cost computed from the current
 * open height.
 */
using System;
using UnityEngine;
public class Const
{
	public static readonly Color redText = new Color(1, 0.333f, 0.333f);
	public static readonly String version = "1.0";

	public static readonly float Touch_Delay = 0.04f;

	/// <summary>
	/// Sets how many cheeze objects CheezeManager spawns and saves.
	/// </summary>
	public static readonly int Chz_Count = 39;
    public static readonly int Ticket_Max = 5;
    /// <summary>
    /// 5 * 60, which is 300.
    /// </summary>
    public static readonly int Ticket_Charge_Timer = 5 * 60;

    public static readonly float DROP_GEM = 3f;
	public static readonly float DROP_SEED = 88f;
    public static readonly float DROP_EMPTY = 0f;
    public static readonly float DROP_ITEM = 8f;
    public static readonly float DROP_ARTIFACT = 4f;

    public static bool isUpdate = false;
    /// <summary>
    /// Three integer arrays with six entries each.
    /// </summary>
    public static int[] IAP_NAME = new int[] {50, 150, 240,500, 1250, 2500};
    public static int[] IAP_BONUS = new int[] { 10, 12,14,16,18,20 };
    public static int[] IAP_GET = new int[] { 55, 168, 274, 580, 1400, 3000 };

    public static readonly float zoomSpeed = 2f;
    public static readonly float zoomScale = 3f;

    /// <summary>
    /// Cost by AreaManager.openHeight: 1 gives 30, 2 gives 60, 3 gives 150, 4 gives 300, and any
    /// other value, zero included, gives 500.
    /// </summary>
    public static int Line_Open_Cost {
        get {
            switch (AreaManager.instance.openHeight) {
                case 1:
                    return 30;
                case 2:
                    return 60;
                case 3:
                    return 150;
                case 4:
                    return 300;
                default:
                    return 500;

            }
        }
    }
    

    public static readonly int Adventure_Open_Box = 50;
    public static readonly int Adventure_Skip = 10;
    public static readonly int Change_Name = 5;
    public static readonly int Minigame_Reward = 5;

    public static readonly int Adventure_Gem_Amount = 3;
    public static readonly float Fever_Increase = 0.01f;
    public static readonly int SeedReward1 = 2;
    public static readonly int SeedReward2 = 3;
    public static readonly int SeedReward3 = 7;
    public static readonly float Fever_Decrease = 0.01f;
    public static readonly float Adventure_Time = 60f;
}
