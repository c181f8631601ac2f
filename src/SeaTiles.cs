/*
 * Builds a flat grid of textured quads once in Start, then animates it every frame. Update takes
 * the built vertices as rest positions on its first call and rewrites each height from a sine wave
 * plus Perlin noise. It also steps the TileSet material's texture offset through a TilesCols by
 * TilesRows sprite sheet at Fps, and OnDestroy resets that offset.
 */
using UnityEngine;
using utils;

public class SeaTiles : MonoBehaviour {
	public Material TileSet;
	public int Cols = 0;
	public int Rows = 0;
	public int TilesCols = 4;
	public int TilesRows = 4;

	public int Fps = 10;

	public float WaveScale = 1.5f;
	public float WaveSpeed = 1.0f;
	public float WaveNoiseStrength = 1.0f;
	public float WaveNoiseWalk = 1.0f;

	Vector3[] _baseHeight = null, _vertices = null;
	Mesh _mesh;

	void Start() {
		var meshFilter = gameObject.AddComponent<MeshFilter>();
		var renderer = gameObject.AddComponent<MeshRenderer>();
		renderer.material = TileSet;
		int count = Cols * Rows;

		_mesh = new Mesh();
		var vertices = new Vector3[count * 4];
		var normals = new Vector3[count * 4];
		var uvs = new Vector2[count * 4];
		var triangles = new int[count * 6];
		meshFilter.mesh = _mesh;

		// Each cell has its own four vertices, 10 units apart in the XY plane, starting at index
		// (x * Rows + z) * 4; with Rows = 3, cell x = 1, z = 2 starts at 20. Cols or Rows of 0
		// leaves the mesh empty.
		for (int x = 0; x < Cols; ++x) {
			for (int z = 0; z < Rows; ++z) {
				vertices[x * Rows * 4 + z * 4] = new Vector3(x * 10, z * 10, 0);
				vertices[x * Rows * 4 + z * 4 + 1] = new Vector3(x * 10 + 10, z * 10, 0);
				vertices[x * Rows * 4 + z * 4 + 2] = new Vector3(x * 10 + 10, z * 10 + 10, 0);
				vertices[x * Rows * 4 + z * 4 + 3] = new Vector3(x * 10, z * 10 + 10, 0);

				normals[x * Rows * 4 + z * 4] = new Vector3(0, 0, 1);
				normals[x * Rows * 4 + z * 4 + 1] = new Vector3(0, 0, 1);
				normals[x * Rows * 4 + z * 4 + 2] = new Vector3(0, 0, 1);
				normals[x * Rows * 4 + z * 4 + 3] = new Vector3(0, 0, 1);

				uvs[x * Rows * 4 + z * 4] = new Vector2(0, 1);
				uvs[x * Rows * 4 + z * 4 + 1] = new Vector2(1, 1);
				uvs[x * Rows * 4 + z * 4 + 2] = new Vector2(1, 0);
				uvs[x * Rows * 4 + z * 4 + 3] = new Vector2(0, 0);

				triangles[x * Rows * 6 + z * 6] = x * Rows * 4 + z * 4 + 0;
				triangles[x * Rows * 6 + z * 6 + 1] = x * Rows * 4 + z * 4 + 1;
				triangles[x * Rows * 6 + z * 6 + 2] = x * Rows * 4 + z * 4 + 3;
				triangles[x * Rows * 6 + z * 6 + 3] = x * Rows * 4 + z * 4 + 1;
				triangles[x * Rows * 6 + z * 6 + 4] = x * Rows * 4 + z * 4 + 2;
				triangles[x * Rows * 6 + z * 6 + 5] = x * Rows * 4 + z * 4 + 3;
			}
		}

		_mesh.vertices = vertices;
		_mesh.normals = normals;
		_mesh.uv = uvs;
		_mesh.triangles = triangles;
	}

	void Update() {
		// With Fps 10 and a 4x4 sheet, at 1.75 s step is 17 % 16 = 1, so x = 1, y = 0 and the
		// offset is (0.5, 0); columns run right to left.
		int step = (int)(Time.time * Fps) % (TilesCols * TilesRows);
		int x = step % TilesCols;
		int y = step / TilesCols;
		float xx = (TilesCols - (float)x - 1) / TilesCols;
		float yy = (float)y / TilesRows;
		TileSet.SetTextureOffset("_MainTex", new Vector2(xx, yy));
		TileSet.SetTextureOffset("_DetailAlbedoMap", new Vector2(xx, yy));

		// Corners shared by neighbouring quads have equal rest coordinates, so they get equal
		// displacement and the quads stay joined.
		if (_baseHeight == null) _baseHeight = _mesh.vertices;
		if (_vertices == null) _vertices = new Vector3[_baseHeight.Length];

		for (var i = 0; i < _vertices.Length; ++i) {
			var vertex = _baseHeight[i];
			vertex.y += Mathf.Sin(Time.time * WaveSpeed + _baseHeight[i].x + _baseHeight[i].y + _baseHeight[i].z) * WaveScale;
			vertex.y += Mathf.PerlinNoise(_baseHeight[i].x + WaveNoiseWalk, _baseHeight[i].y + Mathf.Sin(Time.time * 0.1f)) * WaveNoiseStrength;
			_vertices[i] = vertex;
		}
		_mesh.vertices = _vertices;
		_mesh.RecalculateNormals();
	}

	void OnDestroy() {
		// The offset was written onto the TileSet material itself, so it is put back to zero here.
		TileSet.SetTextureOffset("_MainTex", new Vector2(0, 0));
		TileSet.SetTextureOffset("_DetailAlbedoMap", new Vector2(0, 0));
	}
}
