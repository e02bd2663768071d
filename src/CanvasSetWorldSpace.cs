/*
 * Sizes a world-space canvas to resolution units on its fixed side and scales it so that side
 * fills the main orthographic camera's view; for example, orthographicSize 6.4 in portrait with
 * resolution 1280 gives 12.8 / 1280 = 0.01.
 */
using UnityEngine;

public class CanvasSetWorldSpace : MonoBehaviour 
{
    private RectTransform rect;
    public bool isPortrait = true;
    public float resolution = 1280;
	bool isUpdate = true;

    void Awake()
    {
        rect = gameObject.GetComponent<RectTransform>();
        float size = Camera.main.orthographicSize * 2;
        if(isPortrait)
        {
            float scale = size / resolution;
            rect.sizeDelta = new Vector2(resolution * Camera.main.aspect, resolution);
            rect.localScale = new Vector3(scale, scale, 1);
        }
        else
        {
            // In landscape, resolution sets the width, so at a 16:9 aspect the height is 1280 /
            // 1.78 ≈ 720.
            float scale = size / (resolution / Camera.main.aspect);
            rect.sizeDelta = new Vector2(resolution, resolution / Camera.main.aspect);
            rect.localScale = new Vector3(scale, scale, 1);
        }
    }
    
    void Update()
    {
		// Recomputes on the first frame, then whenever Const.isUpdate is true now or was on the
		// previous frame, because isUpdate keeps last frame's value.
		if(isUpdate || (!isUpdate && Const.isUpdate))
		{
			float size = Camera.main.orthographicSize * 2;
			if(isPortrait)
			{
				float scale = size / resolution;
				rect.sizeDelta = new Vector2(resolution * Camera.main.aspect, resolution);
				rect.localScale = new Vector3(scale, scale, 1);
			}
			else
			{
				float scale = size / (resolution / Camera.main.aspect);
				rect.sizeDelta = new Vector2(resolution, resolution / Camera.main.aspect);
				rect.localScale = new Vector3(scale, scale, 1);
			}
		}
		isUpdate = Const.isUpdate;
    }
}
