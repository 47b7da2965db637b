/*
 * Scrolls a row of background tiles inside a parallax group and moves the leftmost tile to the
 * right end once it passes the screen's left edge. Init lays the tiles out and must run before
 * MoveBackground. MoveBackground shifts the group, then calls RepositionBackground. Subclasses
 * fill tiles through SpawnDecoration and clean up through Release.
 */
using UnityEngine;

public class ParalaxPlan : MonoBehaviour
{
	public float secondPlanParalax = 2;

	public float y_max_shift;
	public float backChangeInteval = 30f;
	private float SpriteShift;
	private float Overlap = -0.05f;

	private float LeftBound;
	private float ScreenHalfWidth;

	protected int ActiveBackground = 0;
	protected int ActiveSprite = 0;

	public Sprite[] Sprites;
	public Sprite[] BlueSprites;
	public Sprite[] GreenSprites;
	public Sprite[] OrangeSprites;
	public Sprite[] PurpleSprites;
	public Transform BackgroundGroup;
	public Vector2 Offset;

	public Transform[] BacksT;
	public SpriteRenderer[] BacksSR;

	private Vector3 tmpV3 = new Vector3();
	  
	public virtual void Release()
    {

    }


	public void Init(Vector2 CamPos, float screen_h_width)
	{
        if (BacksSR.Length > 0)
        {
			// Tile spacing is the first sprite's width plus the negative Overlap, so neighbours
			// overlap by 0.05 units. With no renderers the spacing keeps its previous value.
			SpriteShift = BacksSR[0].bounds.size.x + Overlap;
		}

		ScreenHalfWidth = screen_h_width;

		ActiveSprite = 0;
		BackgroundGroup.position = new Vector3(CamPos.x + Offset.x, CamPos.y + Offset.y, BackgroundGroup.position.z);

		for (int i = 0; i < BacksT.Length; i++)
		{
			// BacksSR is indexed alongside BacksT, so it needs at least as many entries.
			BacksT[i].localPosition = Vector2.right * (i * SpriteShift);
			BacksSR[i].sprite = Sprites[ActiveSprite];

            SpawnDecoration(i);
        }

        // Tile 0 starts leftmost, so it is the first one checked for recycling.
        ActiveBackground = 0;

	}


	public void MoveBackground(Vector2 shift, Vector2 CamPos, float max_paralax)
	{
		tmpV3 = BackgroundGroup.position;

		// Only forward camera motion scrolls the group; a zero or negative shift.x leaves x
		// unchanged.
		if (shift.x > 0)
			tmpV3.x -= shift.x * secondPlanParalax;

		// Example: secondPlanParalax 2, max_paralax 4 and shift.y 0 place the group half of
		// y_max_shift above the camera height plus Offset.y.
		tmpV3.y = (CamPos.y + Offset.y) + ((1f - secondPlanParalax / max_paralax) * (1f - shift.y) * y_max_shift);

		BackgroundGroup.position = tmpV3;

		RepositionBackground(CamPos.x);
    }


	private void RepositionBackground(float cam_pos)
	{
		if (BacksT.Length == 0)
			return;

		LeftBound = cam_pos - ScreenHalfWidth - SpriteShift * 0.5f;

		// ActiveBackground always names the leftmost tile, and at most one tile recycles per call.
		// Example: with 3 tiles 10 apart, the tile at 0 jumps to 30, just behind the last one.
		if (BacksT[ActiveBackground].position.x < LeftBound)
		{
			tmpV3 = BacksT[ActiveBackground].localPosition;
			tmpV3.x += SpriteShift * BacksT.Length;
			BacksT[ActiveBackground].localPosition = tmpV3;

			BacksSR[ActiveBackground].sprite = Sprites[ActiveSprite];
            SpawnDecoration();

			ActiveBackground = ++ActiveBackground % BacksT.Length;
			
		}

        var rand = Random.value;
        // With the default of 30 the sprite changes on one call in 30 on average.
        if (rand < 1f / backChangeInteval)
            SpriteChange();
    }
	
	public virtual void SpawnDecoration(int background = -1)
    {

    }

	private void SpriteChange()
	{

		// The new index only reaches tiles recycled later; tiles already shown keep their sprite.
		ActiveSprite = Random.Range(0, Sprites.Length);
	}
}
