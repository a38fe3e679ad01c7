/*
 * Uses reflection to copy sheet rows of key/value pairs into the public fields of an object, and
 * sends chosen field values back to a sheet. Load matches each row's key to a field name and
 * converts the value by the field's type. It returns, and logs, the public fields that no row set.
 * SendParameters writes each named field's value through GoogleDataConnector.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using LitJson;
using UnityEngine;

// ========================================================================== //

public class CustomObjectJsonLoader
{
    static public List<string> Load<T>( T result, JsonData[] data )
        where T : new()
    {
        Type objectType = typeof( T );

        List<string> unusedFields = new List<string>();
        foreach( FieldInfo fieldInfo in objectType.GetFields() )
            unusedFields.Add( fieldInfo.Name );

        foreach( JsonData row in data )
        {
            string fieldName;
            // Rows missing "key" or "value" are skipped, and their field still counts as unused.
            if( !row.TryGetValue("key", out fieldName ) )
                continue;
            fieldName = fieldName.Trim();

            FieldInfo fieldInfo = objectType.GetField( fieldName );
            JsonData value;
            if( !row.TryGetValue("value", out value ) )
                continue;
            
            if( fieldInfo == null )
            {
                Debug.LogWarning( "Field with name '"+ fieldName +"' not found in the object." );
                continue;
            }

            // When keys repeat, later rows overwrite earlier ones.
            unusedFields.Remove( fieldName );

            // A float field is read as a double when the JSON value is fractional,
            // and as a long otherwise.
            if( fieldInfo.FieldType == typeof(float) )
                fieldInfo.SetValue( result, value.IsDouble ? (float)(double)value : (float)(long)value );
            if( fieldInfo.FieldType == typeof(string) )
                fieldInfo.SetValue( result, (string)value );
            if( fieldInfo.FieldType == typeof(int) )
                fieldInfo.SetValue( result, (int)value );
            if( fieldInfo.FieldType == typeof(bool) )
                fieldInfo.SetValue( result, (bool)value );
        }

        foreach( string unusedField in unusedFields )
            Debug.LogWarning( "Field with name '"+ unusedField +"' not found in the JSON data." );

        return unusedFields;
    }


    /// <summary>
    /// Sends one request per field, using the value's ToString. Names that are not public fields
    /// are skipped.
    /// </summary>
    static public void SendParameters<T>( T obj, List<string> fields, string sheetName )
    {
        Type objectType = typeof( T );

        foreach( string field in fields )
        {
            FieldInfo fieldInfo = objectType.GetField( field );
            if( fieldInfo == null )
                continue;
            GoogleDataConnector.Instance.SaveDataOnTheCloud(
                sheetName, field, fieldInfo.GetValue(obj).ToString() );
        }
    }
}
