using UnityEngine;
using System.IO;
using System.Collections.Generic;

// Readers for the game's binary formats. A network stream hands out a part of what was asked for,
// so each field is read until it is whole; a stream that ends first throws EndOfStreamException.
public static class StreamReadExtensions {
	public static byte[] ReadWhole(this Stream stream, int count) {
		byte[] buffer = new byte[count];
		int read = 0;
		while(read < count) {
			int n = stream.Read(buffer, read, count - read);
			if(n <= 0)
				throw new EndOfStreamException("Stream ended " + (count - read) + " bytes before the end of a field");
			read += n;
		}
		return buffer;
	}

	public static int ReadInt32Whole(this Stream stream) {
		return System.BitConverter.ToInt32(stream.ReadWhole(4), 0);
	}

	public static float ReadSingleWhole(this Stream stream) {
		return System.BitConverter.ToSingle(stream.ReadWhole(4), 0);
	}

	// The inverse of CommunityLevel.WriteToStream. A cog stored without a size (all but
	// ObjectiveRect) gets its prefab's scale, so the three cog lists stay parallel.
	public static CommunityLevel ReadComunityLevel(this Stream stream) {
		CommunityLevel level = new CommunityLevel();
		level.startZonePosition = new Vector2(stream.ReadSingleWhole(), stream.ReadSingleWhole());
		level.startZoneScale = new Vector2(stream.ReadSingleWhole(), stream.ReadSingleWhole());
		level.endZonePosition = new Vector2(stream.ReadSingleWhole(), stream.ReadSingleWhole());
		level.endZoneScale = new Vector2(stream.ReadSingleWhole(), stream.ReadSingleWhole());

		int propCount = stream.ReadInt32Whole();
		level.props = new List<CommunityPropData>(propCount);
		for(int i = 0; i < propCount; i++) {
			CommunityPropData prop = new CommunityPropData();
			prop.pSet = stream.ReadPolygonSet();
			prop.position = new Vector2(stream.ReadSingleWhole(), stream.ReadSingleWhole());
			prop.rotation = stream.ReadSingleWhole();
			float scaleX = stream.ReadSingleWhole();
			prop.scale = new Vector3(scaleX, stream.ReadSingleWhole(), 1);
			level.props.Add(prop);
		}

		int cogCount = stream.ReadInt32Whole();
		level.levelCogTypes = new List<ToolType>(cogCount);
		level.levelCogPositions = new List<Vector3>(cogCount);
		level.levelCogScales = new List<Vector3>(cogCount);
		for(int i = 0; i < cogCount; i++) {
			ToolType type = (ToolType)stream.ReadWhole(1)[0];
			level.levelCogTypes.Add(type);
			level.levelCogPositions.Add(new Vector2(stream.ReadSingleWhole(), stream.ReadSingleWhole()));
			if(type == ToolType.ObjectiveRect) {
				float scaleX = stream.ReadSingleWhole();
				level.levelCogScales.Add(new Vector3(scaleX, stream.ReadSingleWhole(), 1));
			}
			else
				level.levelCogScales.Add(SceneManager.ToolPrefabs[(int)type].transform.localScale);
		}
		return level;
	}
}
