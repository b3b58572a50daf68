/*
 * Wraps a WWW request in a MonoBehaviour and decodes the reply into a WebRequestResult. The
 * request is a plain GET when no fields are set and a form POST otherwise. A caller adds the
 * component, calls Initialise with a URL, adds fields, then yields on Execute; RunRequest does all
 * of this and passes the result to a callback. Data replies use bracketed markers:
 * [errordatasplit] between the error and data sections, [nr] between rows, [nc] between pairs and
 * [nv] between key and value. WebRequestResult getters log an error and return empty defaults
 * until isDone is set.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

public class WebRequest : MonoBehaviour
{
	
	//----------- PUBLIC DATA -------------
	
	public string URL;
	/// <summary>
	/// These form fields are posted with the request; when there are none, no form is sent.
	/// </summary>
	public Dictionary<string, string> Fields;
	
	/// <summary>
	/// Download progress from 0 to 1, copied each frame while the request runs and set to 1 when it
	/// ends.
	/// </summary>
	public float progress;
	/// <summary>
	/// Set once the response has been handled, whether or not it failed.
	/// </summary>
	public bool isDone;
	
	/// <summary>
	/// Replaced by each Initialise call and filled in by RunQueryRoutine.
	/// </summary>
	public WebRequestResult Result;
	
	//------------ METHODS -----------------
	
	public WebRequest(){}
	
	/// <summary>
	/// Creates an empty field set only when none exists, so fields added earlier are kept.
	/// </summary>
	public void Initialise(string url)
	{
		URL = url;
		if(Fields == null){Fields = new Dictionary<string, string>();}
		
		Result = new WebRequestResult();
	}
	
	/// <summary>
	/// The passed dictionary is adopted only when no fields exist yet; otherwise the existing
	/// fields stay and the passed ones are not used.
	/// </summary>
	public void Initialise(string url, Dictionary<string, string> fields)
	{
		URL = url;
		if(Fields == null){Fields = fields;}
		
		Result = new WebRequestResult();
	}
	
	/// <summary>
	/// A duplicate key is logged, and the first value is kept.
	/// </summary>
	public void AddField(string key, string value)
	{
		if(Fields == null){Fields = new Dictionary<string, string>();}
		
		if(Fields.ContainsKey(key))
		{
			Debug.LogError("Error - key " + key + " already exists in fields");
		}
		else
		{
			Fields.Add(key, value);
		}
	}
	
	/// <summary>
	/// Throws when no URL has been set; yielding the returned Coroutine waits for the full
	/// response.
	/// </summary>
	public Coroutine Execute()
	{
		if(string.IsNullOrEmpty(URL)){throw new NullReferenceException("Can't execute web request - Initialise first!");}
		return StartCoroutine(RunQueryRoutine(URL, Fields));
	}
	
	IEnumerator RunQueryRoutine(string url, Dictionary<string, string> fields)
	{
		WWW submit;
		// With no fields this is a GET; any field turns it into a form POST.
		if(fields.Count == 0)
		{
			submit = new WWW(url);
		}
		else
		{
			WWWForm submitForm = new WWWForm();
			foreach(var field in fields)
			{
				submitForm.AddField(field.Key, field.Value);
			}
			
			submit = new WWW(url, submitForm);
		}
		
		while(!submit.isDone)
		{
			progress = submit.progress;
			yield return null;
		}
		
		// A transport error is checked first, then an ERROR response header. isDone is set on
		// Result before Errors is used, because until then the getter hands back a throwaway
		// dictionary.
		if(!string.IsNullOrEmpty(submit.error))
		{
			isDone = true;
			Result.isDone = true;
			progress = 1f;
			Result.Errors.Add("www_error", submit.error);
		}
		else if(submit.responseHeaders.ContainsKey("ERROR"))
		{
			isDone = true;
			Result.isDone = true;
			progress = 1f;
			Result.Errors.Add("response_error", submit.responseHeaders["ERROR"]);
		}
		else
		{
			isDone = true;
			Result.isDone = true;
			progress = 1f;
			
			// The CONTENTTYPE header chooses the decoding: "data" is parsed into row dictionaries
			// and "image" into a texture. Any other value, or no header, leaves Data empty, but
			// the raw text and bytes are still stored.
			if(submit.responseHeaders.ContainsKey("CONTENTTYPE"))
			{
				if(submit.responseHeaders["CONTENTTYPE"].Equals("data"))
				{
					Result.Data = CreateDictionary(submit.text);
				}
				else if(submit.responseHeaders["CONTENTTYPE"].Equals("image"))
				{
					Result.Texture = submit.texture;
				}
			}
			
			Result.RawData = submit.text;
			Result.Bytes = submit.bytes;
		}
		
		submit.Dispose();
	}
	
	/// <summary>
	/// Example: "no_errors[errordatasplit]id[nv]4[nc]name[nv]a[nr]id[nv]5" gives two rows, {id:4,
	/// name:a} and {id:5}. Error pairs go into Result.Errors rather than into the returned array.
	/// The source must contain [errordatasplit], since both sides are read.
	/// </summary>
	Dictionary<string, string>[] CreateDictionary(string source)
	{
		//Split errors from data
		string[] ErrorDataSplit = source.Split(new string[]{"[errordatasplit]"}, System.StringSplitOptions.None);
		
		//Split the error / data section into lines
		string[] ErrorLines = new string[0];
		string[] DataLines = new string[0];
		
		// "no_errors" and "no_data" mark an empty section; empty rows are dropped by
		// RemoveEmptyEntries.
		if(ErrorDataSplit[0] != "no_errors"){ErrorLines = ErrorDataSplit[0].Split(new string[]{"[nr]"}, StringSplitOptions.RemoveEmptyEntries);}
		if(ErrorDataSplit[1] != "no_data"){DataLines = ErrorDataSplit[1].Split(new string[]{"[nr]"}, StringSplitOptions.RemoveEmptyEntries);}

		//Create the array of Errors / Data
		Dictionary<string, string>[] retValue = new Dictionary<string, string>[DataLines.Length];
		
		//Parse the errors and add them to our error dictionary
		for(int l = 0; l < ErrorLines.Length; l++)
		{
			string[] Pieces = ErrorLines[l].Split(new string[]{"[nc]"}, StringSplitOptions.RemoveEmptyEntries);
			
			//Iterate over the pieces
			for(int i = 0; i < Pieces.Length; i++)
			{
				// Splitting with None makes "k[nv]" give ["k", ""], so the key is kept with an
				// empty value.
				string[] KVP = Pieces[i].Split(new string[]{"[nv]"}, StringSplitOptions.None);	//NV here CANNOT be an empty string
				
				// A piece without exactly one [nv] is logged and skipped; "a[nv]b[nv]c" is
				// dropped, for example.
				if(KVP.Length != 2){Debug.LogError("Error - line " + i + " has incorrect number of pieces. Line: " + Pieces[i]); continue;}
				
				// Keys and values are trimmed; a repeated error key makes Dictionary.Add throw.
				Result.Errors.Add(KVP[0].Trim(), KVP[1].Trim());
			}
		}
		
		//For every line
		for(int l = 0; l < DataLines.Length; l++)
		{
			// Each data row gets its own dictionary at the same index, so row order is kept.
			retValue[l] = new Dictionary<string, string>();
			
			//Assume a K/V pair is seperated by [nc] while K : V is seperated by [nv]
			string[] KVPs = DataLines[l].Split(new string[]{"[nc]"}, StringSplitOptions.RemoveEmptyEntries);
			
			//For every assumed K/V pair
			for(int i = 0; i < KVPs.Length; i++)
			{
				//Check if the K/V pair is empty
				if(string.IsNullOrEmpty(KVPs[i]) || KVPs[i] == "\n"){continue;}
				
				string[] KVP = KVPs[i].Split(new string[]{"[nv]"}, StringSplitOptions.None);	//NV here CANNOT be an empty string
				
				if(KVP.Length != 2){Debug.LogError("Error - line " + i + " has incorrect number of pieces. Line: " + KVPs[i]); continue;}
				
				// A key repeated within one row makes Add throw.
				retValue[l].Add(KVP[0].Trim(), KVP[1].Trim());
			}
		}
			
		return retValue;
	}
	
	/// <summary>
	/// Logs every row's pairs, and does nothing until the request has finished.
	/// </summary>
	public void DebugData()
	{
		if(!isDone){return;}
		
		string debug = "Data Debug for " + URL;
		
		for(int d = 0; d < Result.Data.Length; d++)
		{
			debug += "\n  - Data[" + d + "]:";
			
			foreach(var kvp in Result.Data[d])
			{
				debug += "\n      - " + kvp.Key + "\t" + kvp.Value;
			}
		}
		
		Debug.Log(debug);
	}
	
	/// <summary>
	/// Frees the downloaded texture and removes this component.
	/// </summary>
	public void Dispose()
	{
		Destroy(Result.Texture);
		Destroy(this);
	}
	
	//---- STATIC METHODS ----
	
	public static IEnumerator RunRequest(GameObject caller, string url, Dictionary<string, string> fields, Action<WebRequestResult> callback)
	{
		// Adds a temporary WebRequest to the caller; the callback receives the result, texture
		// included, after that component is destroyed, and fields must not be null.
		WebRequest request = caller.AddComponent<WebRequest>();
		// Fields starts null on the new component, so Initialise creates it and AddField copies
		// each pair in with its duplicate check.
		request.Initialise(url);
		foreach(KeyValuePair<string, string> kvp in fields)
		{
			request.AddField(kvp.Key, kvp.Value);
		}
		
		yield return request.Execute();
		
		// Errors are only logged here; the callback still receives the result and must check
		// Errors itself.
		if(request.Result.Errors.Count > 0)
		{
			string err = "Request failed - errors:";
			
			foreach(var kvp in request.Result.Errors)
			{
				err += "\n" + kvp.Key + ":\t" + kvp.Value;
			}
			
			Debug.LogError(err);
		}
		
		//We need a reference to the result to return it
		WebRequestResult result = request.Result;
		
		//We'll get rid of the reference on this object, we don't need the rest of it
		Destroy(request);
		
		//Invoke the callback with the result
		callback(result);
	}
}

/// <summary>
/// Holds a finished request's outputs. While isDone is false, each getter logs an error and returns
/// an empty value, or the white texture for Texture.
/// </summary>
public class WebRequestResult
{
	public bool isDone;
	
	/// <summary>
	/// Data, Errors and Bytes start empty, so a finished request without a body still returns
	/// non-null values; Texture and RawData start null.
	/// </summary>
	public WebRequestResult()
	{
		isDone = false;
		Data = new Dictionary<string, string>[0];
		Errors = new Dictionary<string, string>();
		Bytes = new byte[0];
	}
	
	Dictionary<string, string>[] data;
	public Dictionary<string, string>[] Data
	{
		get{
			if(!isDone){Debug.LogError("Can't get Data - wait for request to finish!"); return new Dictionary<string, string>[0];}
			return data;
		}
		set{
			data = value;
		}
	}
	
	Texture2D texture;
	public Texture2D Texture
	{
		get{
			if(!isDone){Debug.LogError("Can't get Texture - wait for request to finish!"); return Texture2D.whiteTexture;}
			return texture;
		}
		set{
			texture = value;
		}
	}
	
	string rawData;
	public string RawData
	{
		get{
			if(!isDone){Debug.LogError("Can't get RawData - wait for request to finish!"); return string.Empty;}
			return rawData;
		}
		set{
			rawData = value;
		}
	}
	
	byte[] bytes;
	public byte[] Bytes
	{
		get{
			if(!isDone){Debug.LogError("Can't get Bytes - wait for request to finish!"); return new byte[0];}
			return bytes;
		}
		set{
			bytes = value;
		}
	}
	
	Dictionary<string, string> errors;
	public Dictionary<string, string> Errors
	{
		get{
			if(!isDone){Debug.LogError("Can't get Errors - wait for request to finish!"); return new Dictionary<string, string>();}
			return errors;
		}
		set{
			errors = value;
		}
	}
	
	/// <summary>
	/// Lists each data row's pairs, followed by the raw body text.
	/// </summary>
	public string GetDataDebugString()
	{
		if(!isDone){Debug.LogError("Can't debug data - wait for request to finish!"); return string.Empty;}
		
		string debug = "WebRequest Data Debug Output:";
		for(int l = 0; l < Data.Length; l++)
		{
			debug += "\nData[" + l + "]:";
			
			foreach(var kv in Data[l])
			{ 
				debug += "\n[" + kv.Key + "]: " + kv.Value;
			}
			
		}
		
		debug += "\n\nRaw Data:\n" + RawData;
		
		return debug;
	}
}
