// Stand-in for the app's web API and for the SMS gateway: one program, data in memory, every answer JSON.
// The scripts name both by fixed host names; through the http_proxy setting this one server answers them by path.
using System.Security.Cryptography;
using Microsoft.AspNetCore.Http;

public class server
{
	class user
	{
		public int id, status;
		public string name, email, mobile, password, api_key, otp;
	}

	class task
	{
		public int id, user_id, status = 0;
		public string title, description, lat, lng, pincode, imageurl = "", created_at;
	}

	readonly List<user> users = new List<user>();
	readonly List<task> tasks = new List<task>();
	readonly Dictionary<string, (byte[] data, string type)> images = new Dictionary<string, (byte[], string)>();

	public static void Main(string[] args)
	{
		create(args).Run();
	}

	public static WebApplication create(string[] args)
	{
		WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
		builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
		WebApplication app = builder.Build();
		server s = new server();
		app.MapPost("/GRAM/v1/register", (HttpRequest r) => s.answer(r, false, s.register, "name", "email", "mobile", "password"));
		app.MapPost("/GRAM/v1/login", (HttpRequest r) => s.answer(r, false, s.login, "email", "password"));
		app.MapPost("/GRAM/v1/verifyotp", (HttpRequest r) => s.answer(r, true, s.verify, "otp"));
		app.MapPost("/GRAM/v1/tasks", (HttpRequest r) => s.answer(r, true, s.create_task, "task", "taskdescription", "lat", "lng", "pincode"));
		app.MapGet("/GRAM/v1/tasks", (HttpRequest r) => s.answer(r, true, (u, f) => s.list(t => t.user_id == u.id)));
		app.MapGet("/GRAM/v1/othertasks", (HttpRequest r) => s.answer(r, true, (u, f) => s.list(t => t.user_id != u.id)));
		app.MapPost("/GRAM/v1/AndroidFileUpload/fileUpload.php", (HttpRequest r) => s.answer(r, false, (u, f) => s.upload(r, f)));
		app.MapGet("/GRAM/v1/uploads/{name}", (string name) =>
		{
			lock (s)
				return s.images.TryGetValue(name, out var image) ? Results.Bytes(image.data, image.type) : error("No such image", 404);
		});
		app.MapGet("/api/mt/SendSMS", (string number, string text) =>
		{
			Console.WriteLine("SMS to " + number + ": " + text);
			return Results.Json(new { error = false, message = "SMS sent" });
		});
		return app;
	}

	static IResult error(string message, int code = 200)
	{
		return Results.Json(new { error = true, message }, statusCode: code);
	}

	// Reads the form, checks the required fields and, where asked, the api key, then lets the handler answer.
	async Task<IResult> answer(HttpRequest request, bool needs_key, Func<user, IFormCollection, IResult> handler, params string[] required)
	{
		IFormCollection form = request.HasFormContentType ? await request.ReadFormAsync() : new FormCollection(null);
		string[] missing = required.Where(f => string.IsNullOrEmpty(form[f])).ToArray();
		if (missing.Length > 0)
			return error("Required field(s) " + string.Join(", ", missing) + " is missing or empty", 400);
		lock (this)
		{
			string key = request.Headers.Authorization;
			user user = users.FirstOrDefault(u => u.api_key == key);
			if (needs_key && string.IsNullOrEmpty(key))
				return error("Api key is missing", 401);
			if (needs_key && user == null)
				return error("Access Denied. Invalid Api key", 401);
			return handler(user, form);
		}
	}

	IResult register(user nobody, IFormCollection f)
	{
		if (users.Any(u => u.email == f["email"]))
			return error("Sorry, this email is already registered");
		user user = new user
		{
			id = users.Count + 1, name = f["name"], email = f["email"], mobile = f["mobile"], password = f["password"],
			api_key = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant(),
			otp = RandomNumberGenerator.GetInt32(100000, 1000000).ToString()
		};
		users.Add(user);
		return Results.Json(new { error = false, message = "You are successfully registered", apiKey = user.api_key, otp = user.otp });
	}

	IResult login(user nobody, IFormCollection f)
	{
		user user = users.FirstOrDefault(u => u.email == f["email"] && u.password == f["password"]);
		if (user == null)
			return error("Login failed. Incorrect credentials");
		return Results.Json(new { error = false, apiKey = user.api_key, status = user.status, otp = user.otp });
	}

	IResult verify(user user, IFormCollection f)
	{
		if (f["otp"] != user.otp)
			return error("Sorry, the verification code is wrong");
		user.status = 1;
		return Results.Json(new { error = false, message = "Your mobile number is verified" });
	}

	IResult create_task(user user, IFormCollection f)
	{
		task task = new task
		{
			id = tasks.Count + 1, user_id = user.id, title = f["task"], description = f["taskdescription"],
			lat = f["lat"], lng = f["lng"], pincode = f["pincode"], created_at = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
		};
		tasks.Add(task);
		return Results.Json(new { error = false, message = "Issue reported successfully", task_id = task.id, user_id = user.id });
	}

	IResult list(Func<task, bool> which)
	{
		return Results.Json(new
		{
			error = false,
			tasks = tasks.Where(which).Select(t => new { id = t.id, task = t.title, taskdescription = t.description, imageurl = t.imageurl, createdAt = t.created_at, status = t.status })
		});
	}

	IResult upload(HttpRequest request, IFormCollection f)
	{
		IFormFile image = f.Files["image"];
		task task = tasks.FirstOrDefault(t => t.id.ToString() == f["task_id"] && t.user_id.ToString() == f["user_id"]);
		if (image == null || image.Length == 0)
			return error("No image was sent");
		if (task == null)
			return error("No such task");
		string name = Guid.NewGuid().ToString("N");
		MemoryStream data = new MemoryStream();
		image.CopyTo(data);
		images[name] = (data.ToArray(), image.ContentType);
		task.imageurl = "http://" + request.Host + "/GRAM/v1/uploads/" + name;
		return Results.Json(new { error = false, message = "Photo uploaded; your issue is reported" });
	}
}
