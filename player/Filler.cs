/*
 * Walks every object under the built roots, keeps the components whose types lie outside the
 * engine assembly, and gives their unset serializable public fields blank values through Blank,
 * which hands engine components to Part and other engine objects to Asset. Fill runs two passes
 * over those components: the first fills only Camera fields, then the grid camera is chosen and
 * every collider's screen rect is recorded, and the second fills everything else. Part sends each
 * new collider to Place, which takes the first free grid cell and marks it in taken. The static
 * gridCamera, taken and placed hold that layout and are reset by each Fill.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

// Fills what a built scene leaves unset, as Unity's deserialiser would: blank placeholders named after
// the field for engine-type fields, empty arrays and lists, "" for strings, new [Serializable] objects.
public static class Filler
{
	/// <summary>
	/// Columns by Rows is the placement grid; MaxDepth stops recursion into nested serializable
	/// objects once depth reaches 7, so a type that contains itself cannot recurse without end.
	/// </summary>
	const int Columns = 24, Rows = 12, MaxDepth = 7;
	/// <summary>
	/// Components, field declarations and types from this assembly are never filled or recursed
	/// into.
	/// </summary>
	static readonly Assembly Engine = typeof(GameObject).Assembly;
	static Camera gridCamera;
	/// <summary>
	/// Screen rect and nearest camera depth of each collider, plus each placed cell at depth 10;
	/// Place skips cells that overlap them.
	/// </summary>
	static List<KeyValuePair<Rect, float>> taken = new List<KeyValuePair<Rect, float>>();
	/// <summary>
	/// Counts placeholders laid out with no camera, and so picks the next fallback slot.
	/// </summary>
	static int placed;

	public static void Fill(List<GameObject> built)
	{
		var objects = new List<GameObject>();
		foreach (GameObject go in built)
			Collect(go.transform, objects);
		var scripts = new List<Component>();
		foreach (GameObject go in objects)
			foreach (Component c in go.GetComponents(typeof(Component)))
				if (c != null && c.GetType().Assembly != Engine)
					scripts.Add(c);
		// Cameras first, so that the placeholders can be laid out in front of the scene's camera.
		foreach (Component c in scripts)
			FillFields(c, 0, true);
		// A camera tagged MainCamera replaces the first one found, and otherwise the first one
		// found is kept; camera placeholders made by the first pass are candidates too.
		gridCamera = null;
		foreach (Camera cam in Object.FindObjectsOfType(typeof(Camera)))
			if (gridCamera == null || (cam.gameObject.tag == "MainCamera" && gridCamera.gameObject.tag != "MainCamera"))
				gridCamera = cam;
		taken.Clear();
		placed = 0;
		// All colliders, inactive ones included, are recorded before any placeholder is made, so
		// placeholders keep clear of the scene's own colliders.
		if (gridCamera != null)
			foreach (Collider c in Object.FindObjectsOfTypeAll(typeof(Collider)))
				taken.Add(OnScreen(c.bounds));
		foreach (Component c in scripts)
			FillFields(c, 0, false);
	}

	static void Collect(Transform t, List<GameObject> list)
	{
		// A root that is also a descendant of another root is collected only once.
		if (list.Contains(t.gameObject))
			return;
		list.Add(t.gameObject);
		for (int i = 0; i < t.childCount; i++)
			Collect(t.GetChild(i), list);
	}

	static void FillFields(object target, int depth, bool camerasOnly)
	{
		foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			// Skips readonly and [NonSerialized] fields, fields inherited from engine classes, and
			// field types that Serialized rejects.
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.DeclaringType.Assembly == Engine || !Serialized(f.FieldType))
				continue;
			if (camerasOnly && f.FieldType != typeof(Camera))
				continue;
			object value = f.GetValue(target);
			// The second test catches destroyed engine objects, which compare equal to null
			// through Unity's overloaded operator even though the reference is not null.
			if (value == null || (value is Object o && o == null))
			{
				value = Blank(f.FieldType, f.Name, depth);
				// Blank returns null for abstract types and for custom objects past MaxDepth, and
				// the field is then left unset.
				if (value != null)
					f.SetValue(target, value);
			}
			else if (depth < MaxDepth && Custom(f.FieldType))
				FillFields(value, depth + 1, false);
			else if (value is Array array && depth < MaxDepth)
				FillElements(array, depth);
		}
	}

	static void FillElements(Array array, int depth)
	{
		Type e = array.GetType().GetElementType();
		// Only string and custom element types can need filling, so any other array is left
		// untouched.
		if (e != typeof(string) && !Custom(e))
			return;
		for (int i = 0; i < array.Length; i++)
		{
			if (array.GetValue(i) == null)
				array.SetValue(Blank(e, "", depth), i);
			else if (e != typeof(string))
				FillFields(array.GetValue(i), depth + 1, false);
		}
	}

	static bool Custom(Type t)
	{
		// Custom means a concrete, non-generic [Serializable] class from the assembly holding
		// SplashScreen that is neither an engine object nor a delegate, with a parameterless
		// constructor of any access, which Blank's Activator call needs.
		return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && t.Assembly != Engine
			&& t.Assembly == typeof(SplashScreen).Assembly && !typeof(Object).IsAssignableFrom(t)
			&& !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) != null;
	}

	static bool Serialized(Type t)
	{
		// Only one-dimensional, non-jagged arrays count: int[] passes, while int[,] and int[][] do
		// not.
		if (t.IsArray)
			return t.GetArrayRank() == 1 && Serialized(t.GetElementType()) && !t.GetElementType().IsArray;
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			return Serialized(t.GetGenericArguments()[0]);
		// Engine value types such as Vector3 count, but structs from the game assembly fail, since
		// Custom requires a class.
		return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
			|| (t.IsValueType && t.Assembly == Engine) || Custom(t);
	}

	static object Blank(Type t, string name, int depth)
	{
		if (t == typeof(string))
			return "";
		if (t.IsArray)
			return Array.CreateInstance(t.GetElementType(), 0);
		// Generic types get their parameterless constructor, so a List<T> field becomes an empty
		// list.
		if (t.IsGenericType)
			return Activator.CreateInstance(t);
		// Placeholder objects take the field's name, which is what the tap and print commands look
		// them up by.
		if (t == typeof(GameObject))
			return new GameObject(name);
		if (typeof(Component).IsAssignableFrom(t))
			return Part(t, name);
		if (typeof(Object).IsAssignableFrom(t))
			return Asset(t, name);
		if (Custom(t) && depth < MaxDepth)
		{
			object o = Activator.CreateInstance(t, true);
			FillFields(o, depth + 1, false);
			return o;
		}
		return null;
	}

	static Component Part(Type t, string name)
	{
		// Abstract engine bases map to a concrete subclass; any other abstract type yields null.
		if (t == typeof(Collider))
			t = typeof(BoxCollider);
		else if (t == typeof(Renderer))
			t = typeof(MeshRenderer);
		else if (t == typeof(GUIElement))
			t = typeof(GUITexture);
		else if (t == typeof(Component))
			t = typeof(Transform);
		if (t.IsAbstract)
			return null;
		GameObject go = new GameObject(name);
		// Every GameObject already has a Transform, so that one is returned instead of adding
		// another.
		if (t == typeof(Transform))
			return go.transform;
		// TextMesh gets a MeshRenderer first, so the text has a renderer.
		if (t == typeof(TextMesh))
			go.AddComponent(typeof(MeshRenderer));
		// Reuses a component of that type if the new object already has one, instead of adding a
		// second.
		Component c = go.GetComponent(t);
		if (c == null)
			c = go.AddComponent(t);
		// Only colliders are laid out on the grid, so taps can reach them.
		if (c is Collider)
			Place(go);
		return c;
	}

	static Object Asset(Type t, string name)
	{
		Object a;
		// Textures become 64 by 64 Texture2D and materials use the Diffuse shader; other types use
		// a constructor of any access.
		if (t == typeof(Texture2D) || t == typeof(Texture))
			a = new Texture2D(64, 64);
		else if (t == typeof(Material))
			a = new Material(Shader.Find("Diffuse"));
		else if (t.IsAbstract)
			return null;
		else
			a = (Object)Activator.CreateInstance(t, true);
		a.name = name;
		return a;
	}

	// The first grid cell in front of the scene's camera whose screen rect no collider covers yet, so a tap hits it alone.
	static void Place(GameObject go)
	{
		// Viewport spacing of the grid with a margin cell: w = 1/25 and h = 1/13.
		float w = 1f / (Columns + 1), h = 1f / (Rows + 1);
		if (gridCamera == null)
		{
			// With no camera, slots run in rows of 24 from the upper left: slot 0 lands at about
			// (-5.98, 2.92, 10), and the row index keeps growing past 12.
			go.transform.position = new Vector3((placed % Columns + 1) * w * 13f - 6.5f, 3.45f - (placed / Columns + 1) * h * 6.9f, 10);
			go.transform.localScale = Vector3.one * 0.3f;
			placed++;
			return;
		}
		// Cells clear of every collider first, then cells where whatever is on screen lies behind the placeholder.
		for (int i = 0; i < 2 * Columns * Rows; i++)
		{
			// The first 288 tries respect every collider; the next 288 revisit the same cells but
			// ignore colliders whose nearest depth is 10.5 or more, which lie behind the
			// placeholder.
			float far = i < Columns * Rows ? float.MaxValue : 10.5f;
			// Cells fill left to right from the top row: i = 0 is viewport (0.04, 0.923), and i =
			// 24 starts the second row.
			float vx = (i % Columns + 1) * w, vy = 1f - (i / Columns % Rows + 1) * h;
			// The cell's rect is the central 60% of its spacing, in pixels.
			Rect cell = new Rect((vx - 0.3f * w) * Screen.width, (vy - 0.3f * h) * Screen.height, 0.6f * w * Screen.width, 0.6f * h * Screen.height);
			// The overlap test is strict, so rects that only touch at an edge don't block.
			if (taken.Exists(t => t.Value < far && t.Key.xMin < cell.xMax && cell.xMin < t.Key.xMax && t.Key.yMin < cell.yMax && cell.yMin < t.Key.yMax))
				continue;
			Vector3 p = gridCamera.ViewportToWorldPoint(new Vector3(vx, vy, 10));
			go.transform.position = p;
			go.transform.rotation = gridCamera.transform.rotation;
			// Scale is 60% of the smaller world distance to the neighbouring cell, which matches
			// the rect's 60%.
			go.transform.localScale = Vector3.one * 0.6f * Mathf.Min((gridCamera.ViewportToWorldPoint(new Vector3(vx + w, vy, 10)) - p).magnitude,
				(gridCamera.ViewportToWorldPoint(new Vector3(vx, vy + h, 10)) - p).magnitude);
			// Marked at depth 10, which blocks in both passes, so no later placeholder shares the
			// cell; if all 576 tries fail, the object keeps the position it was created with.
			taken.Add(new KeyValuePair<Rect, float>(cell, 10));
			return;
		}
	}

	// The screen rect of a collider's bounds, as the grid camera sees it, and its nearest depth.
	static KeyValuePair<Rect, float> OnScreen(Bounds b)
	{
		float near = float.MaxValue, x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
		for (int i = 0; i < 8; i++)
		{
			// The three sign terms turn bits 0, 1 and 2 of i into -1 or +1 on x, y and z, giving
			// the box's eight corners.
			Vector3 s = gridCamera.WorldToScreenPoint(b.center + Vector3.Scale(b.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1)));
			if (s.z <= 0)
				continue;
			near = Mathf.Min(near, s.z);
			x0 = Mathf.Min(x0, s.x);
			y0 = Mathf.Min(y0, s.y);
			x1 = Mathf.Max(x1, s.x);
			y1 = Mathf.Max(y1, s.y);
		}
		// If every corner is behind the camera, the rect is a zero-size one at (-1, -1), which
		// overlaps no cell, and near stays at MaxValue.
		return new KeyValuePair<Rect, float>(x0 > x1 ? new Rect(-1, -1, 0, 0) : Rect.MinMaxRect(x0, y0, x1, y1), near);
	}
}
