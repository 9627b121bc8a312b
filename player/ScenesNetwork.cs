using System;
using UnityEngine;

// The network test scene.
public static partial class Scenes
{
	public static void Scene_NetworkTest()
	{
		MainCamera();
		Obj("CreateServerScene", typeof(CreateServerScene));
	}
}
