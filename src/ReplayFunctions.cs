/*
 * Reads and writes an int list as a ushort count followed by ushort values; on write, counts and
 * values outside 0 to 65535 are truncated.
 */
using System.IO;
using System.Collections.Generic;

public static class ReplayFunctions
{
	public static void ReadUInt16List(List<int> list, BinaryReader bin)
	{
		list.Clear();
		int count = bin.ReadUInt16();
		for (int i = 0; i < count; i++)
			list.Add(bin.ReadUInt16());
	}

	public static void WriteUInt16List(List<int> list, BinaryWriter bin)
	{
		bin.Write((ushort)list.Count);
		foreach (int value in list)
			bin.Write((ushort)value);
	}
}
