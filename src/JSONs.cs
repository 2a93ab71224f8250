/*
 * Saves and loads objects as JSON text files named fname.txt under Application.persistentDataPath.
 * Write serializes and passes the text through Encryption.EncryptString, while Read applies
 * DecryptString and then deserializes.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using JsonFx.Json;

/*Json出力(output)*/
public class JSONs : MonoBehaviour{

	string storagePath;

	private void Awake(){
		storagePath = Application.persistentDataPath;
	}

	public void Write<T>(T data, string fname)where T : class {
		storagePath = Application.persistentDataPath;
		if (!Directory.Exists(storagePath))
		{
			Directory.CreateDirectory(storagePath);
		}

		string fileName = storagePath + "/" + fname+".txt";
		string str = JsonWriter.Serialize(data);

		/*Encryption*/
		str = Encryption.EncryptString(str);

		File.WriteAllText(fileName, str, Encoding.UTF8);
	}

	public T Read<T>(string fname)where T : class {
		storagePath = Application.persistentDataPath;
		string fileName = storagePath + "/" + fname+".txt";

		// A missing file returns null, as does any read, decrypt or parse failure caught below, so
		// callers cannot tell the two cases apart.
		if (!File.Exists(fileName)){
			return null;
		}
		string jsonString;
		T data;

		try{
			jsonString = File.ReadAllText(fileName, Encoding.UTF8);

			/*Decryption*/
			jsonString = Encryption.DecryptString(jsonString);

			data = JsonReader.Deserialize<T>(jsonString);
		}catch(System.Exception){
			"savedataあるらしいけど取得できず".Log();
			data = null;
		}
		return data;
	}
}
