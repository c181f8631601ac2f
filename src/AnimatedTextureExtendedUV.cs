using UnityEngine;

/// <summary>
/// UV-Animation that steps the main texture offset through the columns of a horizontal frame strip
/// </summary> 
public class AnimatedTextureExtendedUV : MonoBehaviour 
{
	/// <summary>
	/// A reference to the animated renderer
	/// </summary>
	private Renderer _renderer;

	/// <summary>
	/// X Tile Size
	/// </summary>
	private float _sizeX;

	/// <summary>
	/// Frames amount per second
	/// </summary>
	public int Fps = 10;

	/// <summary>
	/// Columns quantity
	/// </summary>
	public int ColCount = 4;

	/// <summary>
	/// ColCount must be positive, and it is read here only once, so changing it later leaves the
	/// frame width stale.
	/// </summary>
	private void Awake()
	{
		if (_renderer != null)
			return;
	
		// Get the _renderer reference
		_renderer = GetComponent<Renderer>();
		// Tile size of X
		_sizeX = 1.0f / ColCount;
	}
	
	/// <summary>
	/// At Fps 10 and ColCount 4, Time.time 0.35 gives frame 3 and offset 0.75.
	/// </summary>
	private void Update()
	{
		// Calculate index, repeating when exhausting all frames
		var index = (int)(Time.time * Fps) % ColCount;

		// Apply the offset of the current frame
		_renderer.material.SetTextureOffset ("_MainTex", new Vector2 (index * _sizeX, 0));
	}
}
