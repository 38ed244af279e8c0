using Firebase;
using System;
using UnityEngine;

public class CrashlyticsTester : MonoBehaviour {
    int updatesBeforeException;

    void Start ()
    {
        FirebaseApp.LogLevel = Firebase.LogLevel.Debug;
        updatesBeforeException = 0;
    }

    void Update()
    {
        throwExceptionEvery60Updates();
    }

    //Throws an exception in the first Update function call and every 60 calls thereafter.
    void throwExceptionEvery60Updates()
    {
        // The counter starts at 0, so the first Update throws. After each throw, 60 updates count
        // down and the 61st throws again.
        if (updatesBeforeException > 0)
        {
            updatesBeforeException--;
        }
        else
        {
            //Sets frequency of exception being thrown
            updatesBeforeException = 60;

            //Throws exception
            throw new Exception("test exception please ignore");
        }
    }
}
