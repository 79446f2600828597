<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head>
    <title>About the gardeners</title>
    <meta name="description" content="The family behind the nursery" />
</head>
<body>
    <h1>About us</h1>
    <p>Three generations of beekeepers tend the orchards and the honey sheds.</p>
    <script>var hidden = "scriptword";</script>
</body>
</html>
