<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head>
    <title>Members corner</title>
</head>
<body>
    <p>Signed-in members get the secret compost recipe with nettles.</p>
</body>
</html>
