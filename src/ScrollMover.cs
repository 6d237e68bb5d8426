/*
 * Scrolls a set of ScrollItem components each frame and snaps them all back to their start
 * positions once the first one has moved farther than Size.
 */
using UnityEngine;


public class ScrollMover:MonoBehaviour
{
    
	public enum Directory
	{
		Horizontal,
		Vertical
	}

	public ScrollItem[] Sprites;
	public float Speed = 0.0f;
	public float Size = 0.0f;
	

	void Awake ()
	{
	
	}
	void Update ()
	{
		
		// With Speed 0.5, Size 10 and a 0.02 s frame, each item moves by 0.1.
		float delta = Speed * Size * Time.deltaTime;
		
		foreach (var item in Sprites) {
            item.Position += delta;
		}
		
		// Sprites needs at least one item, since only the first one's Distance is checked.
		if (Mathf.Abs (Sprites [0].Distance) > Size) {
			foreach (var item in Sprites) {
				item.ResetPosition ();
			}
		}
	}

}


public abstract class ScrollItem:MonoBehaviour
{

	public float Size;
	
	public abstract float Distance { get; }
	
	public abstract float Position { get; set; }

	protected float _startPosition;

    public void ResetPosition()
    {
        Position = _startPosition;
    }
	
	/// <summary>
	/// Position 3 with Size 4 gives LeftPoint 1; setting LeftPoint to 0 moves Position to 2.
	/// </summary>
	public float LeftPoint {
		get{ return Position-Size/2f;}
		set{ Position = value+Size/2f;}
	}
	
	public float RightPoint {
		get{ return Position+Size/2f;}
		set{ Position = value-Size/2f;}
	}
	
	public float BottomPoint {
		get{ return Position-Size/2f;}
		set{ Position = value+Size/2f;}
	}
	
	public float TopPoint {
		get{ return Position+Size/2f;}
		set{ Position = value-Size/2f;}
	}
}
