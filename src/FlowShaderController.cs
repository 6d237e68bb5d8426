/*
 * Sets the material's flow speed once at start, putting Speed on the chosen axis and 0 on the
 * other; later changes to Speed or Direction have no effect.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class FlowShaderController : MonoBehaviour
{
    public enum FlowDirection { Horizonlal, Vertical }
    Renderer _rend;

    public float Speed = 1.0f;
    public float Tiling = 1.0f;
    public FlowDirection Direction = FlowDirection.Vertical;

	void Awake()
	{
		_rend = GetComponent<Renderer>();
	}
	
	// Use this for initialization
	void Start () 
	{
        // Accessing .material gives this renderer its own material instance, so objects sharing
        // the material are not changed.
        _rend.material.SetFloat("_XSpeed", Direction == FlowDirection.Horizonlal ? Speed : 0.0f);
        _rend.material.SetFloat("_YSpeed", Direction == FlowDirection.Vertical ? Speed : 0.0f);		
	}
}
