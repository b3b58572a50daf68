using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;

[Serializable]
public class EntrainmentScript
{
	//----------- PUBLIC DATA -------------
	
	[Header("Script Values")]
	[Range(0, 3600)] public float Length;
	public float[] FrequencyMap;
	
	[Header("Database Values")]
	public int id;
	public string name;
	public string hr_name;
	public bool req_premium;
	public string category;
	public int order_in_category;
	public int length;
	public int no_keyframes;
	public string audio_url;
	public string local_audio_url;
	public int audio_size;
	public int audio_pieces;
	public string kaleidoscope_json;
	public long created;
	public long modified;
	
	//------------ METHODS -----------------
	
	//To create from WFM file, I've tested using ~10,000 lines but that might be enough
	public EntrainmentScript(string InputScript)
	{
		string Metadata = GetMetadataStringFromWFM(InputScript);
		string[] KeyFrames = GetKeyframesFromWFM(InputScript);
		
		Length = ParseLengthFromWFM(Metadata);
		FrequencyMap = CreateFrequencyMapFromStrings(KeyFrames, Length);
	}
	
	
	//To create a copy of another EntrainmentScript
	public EntrainmentScript(EntrainmentScript CopyTarget)
	{
		//Part from the frequency map
		Length = CopyTarget.Length;
		
		FrequencyMap = new float[CopyTarget.FrequencyMap.Length];
		Array.Copy(CopyTarget.FrequencyMap, FrequencyMap, FrequencyMap.Length);
		
		//Copy the database table
		id 					= CopyTarget.id;
		name 				= CopyTarget.name;
		hr_name 			= CopyTarget.hr_name;
		req_premium 		= CopyTarget.req_premium;
		category 			= CopyTarget.category;
		order_in_category 	= CopyTarget.order_in_category;
		length 				= CopyTarget.length;
		no_keyframes 		= CopyTarget.no_keyframes;
		
		audio_url			= CopyTarget.audio_url;
		local_audio_url 	= CopyTarget.local_audio_url;
		audio_size			= CopyTarget.audio_size;
		audio_pieces		= CopyTarget.audio_pieces;
		kaleidoscope_json	= CopyTarget.kaleidoscope_json;
		
		created 			= CopyTarget.created;
		modified			= CopyTarget.modified;
	}
	
	//To create from a database dictionary
	public EntrainmentScript(Dictionary<string, string> data)
	{
		// && short-circuits, so the first failed field stops the parsing of the rest.
		bool success = true; //Make sure we populated all fields
		
		success = success && DBHelper.CustomParseInt(data,		"i_id", 						out id);
		success = success && DBHelper.CustomParseString(data, 	"s_name", 					out name);
		success = success && DBHelper.CustomParseString(data,	"s_hr_name", 					out hr_name);
		success = success && DBHelper.CustomParseBool(data, 	"b_req_premium", 				out req_premium);
		success = success && DBHelper.CustomParseString(data,	"s_category", 				out category);
		success = success && DBHelper.CustomParseInt(data, 		"i_order_in_category", 		out order_in_category);
		success = success && DBHelper.CustomParseInt(data, 		"i_length", 					out length);
		success = success && DBHelper.CustomParseInt(data, 		"i_no_keyframes", 			out no_keyframes);
		success = success && DBHelper.CustomParseString(data, 	"s_audio_url", 				out audio_url);
		success = success && DBHelper.CustomParseString(data,	"s_local_audio_url",			out local_audio_url);
		success = success && DBHelper.CustomParseInt(data,		"i_audio_size",				out audio_size);
		success = success && DBHelper.CustomParseInt(data,		"i_audio_pieces",				out audio_pieces);
		success = success && DBHelper.CustomParseString(data,	"s_kaleidoscope_json",		out kaleidoscope_json);
		success = success && DBHelper.CustomParseDate(data,		"d_modified", 				out modified);
		success = success && DBHelper.CustomParseDate(data, 		"d_created",					out created);
		
		if(success == false) //We didn't populate all fields properly
		{
			Debug.LogError("Failed to add one or more EntrainmentScript fields");
			Length = 0f;
			FrequencyMap = new float[0];
		}
		else
		{
			// Length comes from the integer length; the map stays empty until AddKeyframes.
			Length = Mathf.RoundToInt(length);
			FrequencyMap = new float[0];	//Fill in when keyframes are added
		}
		
	}
	
	public bool HasLocalFile
	{
		get
		{
			return File.Exists(Global.FileFolder + "/" + local_audio_url);
		}
	}
	
	//We'll separate the keyframes once we know how long the script is (length 0 when instantiated)
	//If this is false don't assume the keyframes we got back are 'safe', reload the script
	public bool AddKeyframes(Dictionary<string, string>[] data)
	{
		bool success = true;
		
		List<float> Times = new List<float>();
		List<float> Frequencies = new List<float>();
		for(int d = 0; d < data.Length; d++)
		{
			bool successDict = true;
			float time = 0f;
			float freq = 0f;
			
			successDict = successDict && float.TryParse(data[d]["f_time"], out time);
			successDict = successDict && float.TryParse(data[d]["f_frequency"], out freq);
			
			if(!successDict)
			{
				Debug.LogError("Failed to parse keyframe " + d);
			}
			else
			{
				Times.Add(time);
				Frequencies.Add(freq);
			}
			
			success = success && successDict;
		}
		
		if(!success)
		{
			Debug.LogError("One or more failed parses during keyframe creation");
			return false;
		}
		
		if(Times.Count < 2)
		{
			Debug.LogError("Failed to add keyframes - needs at least two keyframes");
			return false;
		}
		
		FrequencyMap = CreateFrequencyMapFromKeyframes(Times.ToArray(), Frequencies.ToArray(), Length);
		return true;
	}
	
	//---- PARSING WFM FILES -----
	
	string GetMetadataStringFromWFM(string WFMSource)
	{
		string[] SourceSplit = WFMSource.Split(new string[]{"\n"}, StringSplitOptions.RemoveEmptyEntries);
		return SourceSplit[0];
	}
	
	string[] GetKeyframesFromWFM(string WFMSource)
	{
		string[] SourceSplit = WFMSource.Split(new string[]{"\n"}, StringSplitOptions.RemoveEmptyEntries);
		// An input with no non-empty lines gives a size of -1 and throws.
		string[] ScriptKeyFrames = new string[SourceSplit.Length - 1];	//Ignore the first metadata line
		
		Array.Copy(SourceSplit, 1, ScriptKeyFrames, 0, ScriptKeyFrames.Length);
		return ScriptKeyFrames;
	}
	
	float ParseLengthFromWFM(string MetadataString)
	{
		//We already know it's of the length format
		//so a fancier line for the length
		float retValue = 0f;
		
		string[] MetadataPieces = MetadataString.Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries);
		
		bool success = true;
		success = success && float.TryParse(MetadataPieces[0], out retValue);
		
		if(!success)
		{
			Debug.LogError("Failed to parse script length from WFM metadata line: " + MetadataString);
			return 0f;
		}
		
		return retValue;
	}
	
	float[] CreateFrequencyMapFromStrings(string[] KeyFrames, float ScriptLength)
	{
		//We asser the Length is a round number of seconds
		//and always end 1 second early.
		//So each array element is equal to KeyFrame[floor(Time) + [i * Second]]
		float[] Times = new float[KeyFrames.Length];
		float[] Frequencies = new float[KeyFrames.Length];
		
		for(int f = 0; f < KeyFrames.Length; f++)
		{
			string[] KeySplit = KeyFrames[f].Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries);
			
			bool success = KeySplit.Length > 1;
			success = success && float.TryParse(KeySplit[0], out Times[f]);
			success = success && float.TryParse(KeySplit[1], out Frequencies[f]);
			
			if(!success)
			{
				Debug.LogError("Failed to parse WFM file at line " + f + ": " + KeyFrames[f]);
				// On any bad line a zero-filled map of the full length is returned, not a partial
				// one.
				return new float[Mathf.FloorToInt(ScriptLength)];
			}
		}
		
		if(KeyFrames.Length < 2)
		{
			Debug.LogError("Failed to parse WFM file - needs at least two keyframes");
			return new float[Mathf.FloorToInt(ScriptLength)];
		}
		
		return CreateFrequencyMapFromKeyframes(Times, Frequencies, ScriptLength);
	}
	
	/// <summary>
	/// Linear interpolation per whole second between consecutive keyframes, held flat after the
	/// last. Example: keyframes (0,10),(4,2), length 6 gives 10,8,6,4,2,2.
	/// </summary>
	float[] CreateFrequencyMapFromKeyframes(float[] KeyFrameTimes, float[] KeyFrameFrequencies, float ScriptLength)
	{
		if(KeyFrameTimes.Length != KeyFrameFrequencies.Length){Debug.LogError("KeyFrameTimes and KeyFrameFrequency arrays must have same length"); return new float[0];}
		
		// Fractional lengths are floored, so 5.9 gives five entries.
		float[] RetValue = new float[Mathf.FloorToInt(ScriptLength)];
		
		//Setup our original line
		int t_i = 0;
		float t_low = KeyFrameTimes[t_i];
		float f_low = KeyFrameFrequencies[t_i];
		int t_n = 1;
		float t_high = KeyFrameTimes[t_n];
		float f_high = KeyFrameFrequencies[t_n];
		
		bool pad = false;
		//For every second in our frequency map
		for(int i = 0; i < RetValue.Length; i++)
		{
			if(pad)
			{
				RetValue[i] = RetValue[i - 1];
				continue;
			}
			
			// Keyframe times are assumed ascending; a segment advances only once i reaches its end
			// time, and the value at that second is computed before moving on.
			float inverse = Mathf.InverseLerp(t_low, t_high, i);
			RetValue[i] = Mathf.Lerp(f_low, f_high, inverse);
			
			//If we have reached the end of our line, get a new one
			if(inverse >= 1f)
			{
				t_i++;
				t_n++;
				
				if(t_n < KeyFrameTimes.Length)
				{
					t_low = KeyFrameTimes[t_i];
					f_low = KeyFrameFrequencies[t_i];
					t_high = KeyFrameTimes[t_n];
					f_high = KeyFrameFrequencies[t_n];
				}
				else
				{
					//If we have run out of lines, pad the script
					pad = true;
				}
			}
		}
		
		return RetValue;
	}
	
	//---- ACCESSING KEYFRAMES ------
	
	//Facilitate getting frequency in seconds/floats
	public float GetFrequencyAtTime(float Time)
	{
		// Lerps between neighbouring seconds, e.g. at 2.25 it is a quarter of the way from map[2]
		// to map[3]; past the last entry it holds that value, and an empty map throws.
		Time = Mathf.Clamp(Time, 0f, Length);
		
		int previous_second = Mathf.FloorToInt(Time);
		
		if(previous_second >= (FrequencyMap.Length - 1))
		{
			return FrequencyMap[FrequencyMap.Length - 1];
		}
		else
		{
			return Mathf.Lerp(FrequencyMap[previous_second], FrequencyMap[previous_second + 1], Time % 1f);
		}
	}
	
	//For the even/odd atah
	public void CopyFrequencyMap(EntrainmentScript SourceScript)
	{
		FrequencyMap = new float[SourceScript.FrequencyMap.Length];
		Array.Copy(SourceScript.FrequencyMap, FrequencyMap, SourceScript.FrequencyMap.Length);
	}
}
