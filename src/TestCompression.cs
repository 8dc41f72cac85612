/*
 * A component whose Start and Update are empty, so it does nothing.
 */
using System.IO.Compression;
using System.Security.Cryptography;

using QlmLicenseLib;

using System.Numerics;


using UnityEngine;

public class TestCompression : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
