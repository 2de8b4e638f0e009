using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Checks the sign-in form's email against a plain address pattern, name@domain.tld.
/// </summary>
public class Validate : MonoBehaviour
{
    public enum ErrorCode
    {
        VALID,
        INVALID
    }

    public ErrorCode ValidateEmail(string _email)
    {
        return Regex.IsMatch(_email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$") ? ErrorCode.VALID : ErrorCode.INVALID;
    }
}
