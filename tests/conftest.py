# Helpers of the tests: they call the running service over HTTP as the app does, and read the database.
import datetime
import hashlib
import json
import os
import re
import subprocess
import urllib.request

BASE = "http://127.0.0.1:8080/"
SALT = re.search(r'key="AuthSalt" value="([^"]*)"', open(os.path.join(os.path.dirname(__file__), "..", "web", "Web.config")).read()).group(1)


def call(operation, payload, service="Service1"):
    """POSTs the payload as the JSON string the app sends; returns the answer's list of rows."""
    body = json.dumps(json.dumps(payload)).encode()
    request = urllib.request.Request(BASE + service + ".svc/" + operation, body, {"Content-Type": "application/json"})
    with urllib.request.urlopen(request, timeout=120) as response:
        return json.loads(json.loads(response.read().decode()))


def session(employee_id, login_id):
    """The SessionID the service expects today for this login (Helper.Generate_N_Validate_Session)."""
    text = "%s|%s|%s|%s" % (employee_id, login_id, SALT, datetime.date.today().strftime("%d%m%Y"))
    return hashlib.sha512(text.encode()).hexdigest()


def signed_in(employee_id, login_id=None, **fields):
    """The fields of an employee's signed-in call (the test logins' LoginId is the EmployeeId unless given)."""
    login_id = employee_id if login_id is None else login_id
    return dict(EmployeeId=str(employee_id), SessionID=session(employee_id, login_id), DeviceID="device-1", **fields)


def partner_signed_in(partner_id, **fields):
    """The fields of a business partner's signed-in call: a partner's LoginId is its own id."""
    return dict(BusinessPartnerId=str(partner_id), SessionID=session(partner_id, partner_id), DeviceID="device-1", **fields)


def ok(answer):
    """The first row of an answer that must be a success."""
    assert answer[0]["Status"] == "success", answer
    return answer[0]


def rows(answer):
    """The responseData of an answer that must be a success."""
    return ok(answer)["responseData"]


def log_visit(employee_id, detail, *positions):
    """Logs the start, arrival and end of the visit of a plan detail at the positions (lat, lng) given, as the app does."""
    sql("DELETE FROM VisitDetail WHERE TourPlanDetailId = %s" % detail)
    for status, (latitude, longitude) in zip((1, 2, 4), positions):
        ok(call("VisitDetail_Save_4_APP_v2", signed_in(employee_id, TourPlanDetailId=str(detail), TourStatus=str(status), Latitude=latitude,
                                                       Longitude=longitude, BMMeetingOptionId="", OtherRemark="", PEmployeeId="",
                                                       IsBatteryStatus="80", TrackMode="true", IsGPSEnable="true")))
    return sql("SELECT SUM(KMTravelled) FROM VisitDetail WHERE TourPlanDetailId = %s" % detail)[0][0]


def sql(query):
    """Runs SQL on the service's database; returns the rows as lists of strings."""
    out = subprocess.run(["mysql", "-N", "-B", "synolia", "-e", query], capture_output=True, text=True, check=True).stdout
    return [line.split("\t") for line in out.splitlines()]
