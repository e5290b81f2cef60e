// Stand-in for the game's servers, on this machine only: `Server FOLDER [URL]`, bound to a 127.0.0.1 URL.
// GET answers with FOLDER's file at the request's path, also when sent to it as an HTTP proxy (the hotfix host);
// POST answers with the request's own body (the PHP endpoint).
string root = Path.GetFullPath(args[0]);
WebApplication app = WebApplication.Create();
app.Run(async context =>
{
	if (context.Request.Method == "POST")
	{
		await context.Request.Body.CopyToAsync(context.Response.Body);
		return;
	}
	string file = Path.Combine(root, context.Request.Path.Value.TrimStart('/'));
	if (!File.Exists(file))
	{
		context.Response.StatusCode = 404;
		return;
	}
	byte[] bytes = await File.ReadAllBytesAsync(file);
	context.Response.ContentLength = bytes.Length;
	await context.Response.Body.WriteAsync(bytes);
});
app.Run(args.Length > 1 ? args[1] : "http://127.0.0.1:8080");
