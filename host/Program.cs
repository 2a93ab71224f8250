// The start: builds the scene, then plays it in real time on the stand-in player, taking typed commands.
using System;
using UnityEngine;

static class Program
{
	static void Main()
	{
		Scene.Build();
		CommandScreen.Run(Console.In);
	}
}
