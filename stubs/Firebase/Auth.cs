// Stand-in for Firebase Authentication (Firebase.Auth): signs in with a Facebook credential, taking
// the user from the Facebook stand-in's logged-in account (user id "uid_" + Facebook id), and
// raises StateChanged. The user lasts for the run.
using System;
using Facebook.Unity;
using UnityEngine;

namespace Firebase.Auth
{
    /// <summary>
    /// Checks a credential only against FB's current access token and builds the user from
    /// FB.account, with no call to Firebase; StateChanged is posted to the next frame.
    /// </summary>
    public class FirebaseUser
    {
        public string UserId { get; internal set; }
        public string DisplayName { get; internal set; }
        public Uri PhotoUrl { get; internal set; }
    }

    public class Credential
    {
        internal string token;
    }

    public static class FacebookAuthProvider
    {
        public static Credential GetCredential(string accessToken) => new Credential { token = accessToken };
    }

    public class FirebaseAuth
    {
        static FirebaseAuth instance;
        public static FirebaseAuth DefaultInstance => instance ?? (instance = new FirebaseAuth());
        public FirebaseUser CurrentUser { get; private set; }
        public event EventHandler StateChanged;

        public FirebaseTask<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            var account = FB.account;
            if (account == null || AccessToken.CurrentAccessToken == null || credential.token != AccessToken.CurrentAccessToken.TokenString)
                return new FirebaseTask<FirebaseUser>(null, new Exception("The supplied auth credential is malformed or has expired."));
            CurrentUser = new FirebaseUser
            {
                UserId = "uid_" + account.id,
                DisplayName = account.name,
                PhotoUrl = string.IsNullOrEmpty(account.photo) ? null : new Uri(account.photo)
            };
            Console.WriteLine("firebase: signed in " + CurrentUser.UserId);
            Engine.Post(() => StateChanged?.Invoke(this, EventArgs.Empty));
            return new FirebaseTask<FirebaseUser>(CurrentUser);
        }
    }
}
