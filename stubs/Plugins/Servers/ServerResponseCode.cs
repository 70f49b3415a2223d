// Stand-in for the studio's cloud-data client: the answer code of a post to the user-data server.
// None while the post has not been answered; the in-memory server of this stand-in answers Success.
public enum ServerResponseCode
{
	None = 0,
	Success = 200,
}
