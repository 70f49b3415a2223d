using System;
using UnityEngine;

// Starts BoA as Unity's player would: the boot scene, then frames until the app quits or the frame count given
// on the command line (the first argument) is reached. The log goes to the console as it comes.
public static class Program
{
	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
		Host.build_boot_scene();
		PlayerLoop.Run(frames);
		return 0;
	}
}
