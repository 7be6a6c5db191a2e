// Plays the host's part that Unity plays: puts a HouseBit on a new object, builds it and prints the mesh.
using System;
using UnityEngine;

HouseBit house = new GameObject("House").AddComponent<HouseBit>();
house.updateAll();

Mesh mesh = house.GetComponent<MeshFilter>().mesh;
Console.WriteLine(mesh.name + ": " + mesh.vertices.Length + " vertices, " + mesh.triangles.Length / 3 + " triangles");
