/*
 * Stores the requests made while no parent is logged in as one TaskList file at
 * ConstantPath.PATH_REQUESTS_NOT_LOGGED_IN, through a lazily created singleton that writes, reads
 * and deletes that file; MD5Hasher turns strings into hex digests.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;

public class MD5Hasher
{
    public MD5Hasher()
    {

    }
    /// <summary>
    /// Hashes the UTF-8 bytes of input and returns 32 lowercase hex characters; a null input
    /// throws.
    /// </summary>
    public static string Hash(string input)
    {

        using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
        {
            byte[] hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < hash.Length; i++)
                sb.Append(hash[i].ToString("x2"));

            return sb.ToString();
        }
    }
}

public class NonLoggedRequestManager
{
	static readonly object locker = new object();

	static volatile NonLoggedRequestManager instance;
	
	NonLoggedRequestManager()
	{
	}
	
	/// <summary>
	/// A double-checked lock on a volatile field creates exactly one instance, even when first used
	/// from several threads.
	/// </summary>
	public static NonLoggedRequestManager Instance
	{
		get
		{
			if (instance == null)
			{
				lock (locker)
				{
					if (instance == null)
						instance = new NonLoggedRequestManager ();
				}
			}
			return instance;
		}
	}

    public void EraseNonLoggedRequest()
    {
        if (File.Exists(ConstantPath.PATH_REQUESTS_NOT_LOGGED_IN))
        {
            File.Delete(ConstantPath.PATH_REQUESTS_NOT_LOGGED_IN);
        }
    }

    public TaskList GetNonLoggedInKidRequest()
    {
        return FileManager.DeserializeData<TaskList>(ConstantPath.PATH_REQUESTS_NOT_LOGGED_IN);
    }

    public void SetNonLoggedInKidRequest(TaskList data)
    {
        FileManager.SerializeData<TaskList>(data, ConstantPath.PATH_REQUESTS_NOT_LOGGED_IN);
    }
}
