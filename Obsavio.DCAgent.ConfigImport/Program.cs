/*
 * Command-line importer that checks for a single existing configuration-file argument, loads it,
 * rejects it if any AD profile lacks an AuthPassword, then saves it. Each failure prints a message
 * and exits with code 81; success exits with 0.
 */
using System;
using System.IO;
using Obsavio.DCAgent;


namespace Obsavio.DCAgent.ConfigImport
{
	class Program
	{
		private const int ERROR_INVALID_PARAMETER = 81;
		
		static int Main(string[] args)
		{
			if ( args.Length != 1 )
			{
				return OnInvalidParameter( "Please enter the path of the configuration to be imported" );
			}

		string path = args[0];
		if ( ! File.Exists( path ) )
		{
			return OnInvalidParameter( "The specified configuration does not exist: " + path );
		}
		
		Console.WriteLine( "Importing configuration: " + path );

		Settings settings = Settings.Load( path, false );
    	Console.WriteLine( "New configuration loaded" );

	  	// The check runs before Save, so one profile with a null or empty AuthPassword stops the
	  	// whole import unsaved.
	  	foreach ( ADProfile p in settings.ADProfiles )
	  	{
	    	if ( String.IsNullOrEmpty( p.AuthPassword ) )
	  		{
	    		return OnInvalidParameter(   "ADProfile element has a missing or empty AuthPassword attribute" );
	    	}
	  	}
		settings.Save();
    	Console.WriteLine( "New configuration imported" );
    	Console.WriteLine( "DCAgent service will load the new configuration automatically" );
    				
		return 0;
	}

	private static int OnInvalidParameter( string error )
	{
		Console.WriteLine( error );
		return ERROR_INVALID_PARAMETER;
	}
  }
}
