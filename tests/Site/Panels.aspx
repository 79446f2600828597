<%@ Page Language="C#" %>
<html>
<head><title>Herb panels</title></head>
<body><div>Herb panel<div />basil and thyme</div></body>
</html>
