/*
 * Runs a login and registration screen whose OnGUI starts Login or SubmitLogin as coroutines. Both
 * call getLogins, which stores the server's raw reply in pass, and then poll the shared done flag
 * each frame until it finishes. Login then accepts the user unless error is set or the reply is a
 * rejection message. SubmitLogin registers through postLogin only when the reply says the name is
 * unknown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



[System.Serializable]
public class LoginController:MonoBehaviour {
    private string secretKey = "YOUR_SECRET_KEY";
    public string addLoginUrl = "http://game-server.example/addscore.php?"; 
    public string getLoginsUrl = "http://game-server.example/display.php?"; 
    string username=string.Empty, password=string.Empty;
    public bool error, done, addNew;
    public string pass="";
    public string mask;



    public IEnumerator postLogin(string username,string password){
        // The hash covers username, password and secret key, whereas getLogins hashes only
        // username and key.
        string hash = Md5.Md5Sum(username + password + secretKey);
        string logins_url = addLoginUrl + "username=" + WWW.EscapeURL(username) + "&password=" + WWW.EscapeURL(password) + "&hash=" + hash;
        WWW hs_post = new WWW(logins_url);
        yield return hs_post;
        if(!string.IsNullOrEmpty(hs_post.error)){
            print("There was an error posting the high score: " + hs_post.error);
            error = true;
        }
        else{
            Application.LoadLevel("Login");
        }
        done = true;
}
    public IEnumerator getLogins(string username,string password){
        // Cleared here because StartCoroutine runs this body up to its first yield at once, so
        // callers see done as false before they start polling.
        done = false;
        string hash = Md5.Md5Sum(username + secretKey);
        string logins_url = getLoginsUrl+"username="+WWW.EscapeURL(username)+"&password2="+WWW.EscapeURL(password)+"&hash="+hash;
        WWW hs_get = new WWW(logins_url);
        yield return hs_get;
        if(!string.IsNullOrEmpty(hs_get.error)){
            print("There was an error getting the logins: " + hs_get.error);
            error=true;
        }
        pass=hs_get.text;
        print(pass);
        print("done");
        done=true;
    }
    public IEnumerator Login(){
        if(username!=string.Empty&&password!=string.Empty)
        {
            
            StartCoroutine(getLogins(username,password));
            while(!done){
                yield return null;
            }
            print("done2");
            // Both rejection strings begin with a byte-order mark, so they match only when the
            // server's text starts with one.
            if(error==false && pass!="\uFEFFWrong Password" && pass!="\uFEFFUsername not in database"){
                print("logged in!");
                
                Info.username = username;
                Application.LoadLevel("Main Menu");
                done = false;

            }else{
                error = false;
                done = false;
            }
        }
    }
    public IEnumerator SubmitLogin(){
        if(username!=string.Empty&&password!=string.Empty)
        {
            
            // Looks the name up with an empty password; only a reply saying the username is
            // unknown leads on to registration.
            StartCoroutine(getLogins(username,string.Empty));
            while(!done){
                yield return null;
            }
            print("Out of loop");
            if(!error && pass== "\uFEFFUsername not in database"){
                StartCoroutine(postLogin(username,password));
                print("posting!");
            }

        }

    }
    void OnGUI(){
        username = GUI.TextField(new Rect(10, 10, 200, 20), username);
        // mask must hold at least one character, since its first one masks the input; an empty
        // mask throws.
        password = GUI.PasswordField(new Rect(10, 40, 200, 20), password, mask[0]);
        addNew = GUI.Toggle(new Rect(10, 70, 200, 20), addNew, "New account");
        if(GUI.Button(new Rect(10, 100, 100, 30), addNew ? "Register" : "Login")){
            StartCoroutine(addNew ? SubmitLogin() : Login());
        }
        GUI.Label(new Rect(10, 140, 300, 20), pass);
    }
}
