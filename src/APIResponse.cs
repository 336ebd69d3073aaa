/*
 * Plain serializable containers for a server reply: a status, a message, and a user record
 * carrying an id, name, email, disabled flag and token.
 */
using System;

[Serializable]
public class APIResponse
{
	public string status;
    
	public data data;

	public string message;
}

[Serializable]
public class data
{
	public string id;
    
	public string username;
    
	public string email;
    
	public bool disabled;
    
	public string token;
}
